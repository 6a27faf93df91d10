/*
 * Saves prefs on a timer. Update adds up frame time, and once TimeBetweenFlushes seconds pass,
 * Flush adds play time to MiscData, encrypts and flushes the serialized prefs, and starts a cloud
 * save if the user is signed in.
 */
using UnityEngine;
using Mitaro.Obscuring;
using Zenject;
using ValviNia.Extensions;
using ValviNia.GPGS;

namespace ValviNia.Data
{
	public class Data : MonoBehaviour
	{
		#region Fields

		public static float TimeBetweenFlushes = 1.0f;

		private float _timer = 0;
		private bool _cloudSaving;
		private CryptedDataHolder<MiscData> _misc;

		#endregion

		#region Magic

		public void Update()
		{
			_timer += Time.deltaTime;
			if (_timer < TimeBetweenFlushes)
				return;

			Flush();
		}

		#endregion

		#region Methods

		private void Flush()
		{
			_timer = 0;
			// The timer is reset first, so when nothing is pending the next check still waits a
			// full interval.
			if (CryptedPrefs.Flushed)
			{
				return;
			}
				
			_misc.Data.TimePlayed += TimeExtensions.PlayedSinceLastCheck;
			_misc.Write();

			string serialized = Crypting.Encrypt(CryptedPrefs.Serialized);
			CryptedPrefs.Flush(serialized, false);

			SaveCloud(_misc.Data.TimePlayed, serialized);
		}

		[Inject]
		private void Construct(CryptedDataHolder<MiscData> misc)
		{
			_misc = misc;
		}

		private void SaveCloud(double playTime, string data, bool force = false)
		{
			if (!Services.Auth)
			{
				return;
			}

			// Force skips the in-flight guard; the callback clears _cloudSaving whether or not the
			// save succeeded.
			if (!force)
			{
				if (_cloudSaving)
				{
					return;
				}
					
				_cloudSaving = true;
			}

			CloudSave.Save(playTime, data, success => _cloudSaving = false);
		}

		private void OnApplicationPause(bool pause)
		{
			if (!pause)
			{
				return;
			}

			// On pause the prefs are flushed directly, without adding play time or saving to the
			// cloud.
			CryptedPrefs.Flush();
		}

		public static void Reset()
		{
			TimeBetweenFlushes = 1;
		}
		#endregion
	}
}
