using System;
using Mitaro.Obscuring;

namespace ValviNia.Data
{
	/// <summary>
	/// Player-wide counters and flags. A new player's install and last-entry times are the first
	/// start.
	/// </summary>
	[PrefsData]
	public class MiscData : ICryptedPrefsData
	{
		#region Fields

		[PrefsField] public double TimePlayed;
		[PrefsField] public bool LoginedBefore;
		[PrefsField] public bool RateShown;
		[PrefsField] public int LevelsWon;
		[PrefsField] public int ClassicPlayed;
		[PrefsField] public int GamesPlayed;
		[PrefsField] public string InstallTime = DateTime.Now.ToString();
		[PrefsField] public DateTime LastEnter = DateTime.Now;

		#endregion
	}
}
