/*
 * Saved prefs record that keeps achievements as one serialized string.
 */
using Mitaro.Obscuring;
using UnityEngine;

namespace ValviNia.Data
{
    [PrefsData]
	public class AchievementsData : ICryptedPrefsData
	{
		#region Fields

		[PrefsField] public string Serialized = null;

		#endregion
	}
}
