using System;
using Mitaro.Obscuring;

namespace ValviNia.Data
{
	/// <summary>
	/// The wheel starts locked with no spins; the setters raise DataChanged.
	/// </summary>
	[PrefsData]
	public class WheelData : ICryptedPrefsData
	{
		#region Fields

		[PrefsField] private CryptedInt _spins = 0;
		[PrefsField] private bool _locked = true;

		public event Action DataChanged;

		#endregion

		#region Properties

		public int Spins
		{
			get { return _spins; }
			set
			{
				_spins = value;
				DataChanged?.Invoke();
			}
		}

		public bool Locked
		{
			get { return _locked; }
			set
			{
				_locked = value;
				DataChanged?.Invoke();
			}
		}

		#endregion
	}
}
