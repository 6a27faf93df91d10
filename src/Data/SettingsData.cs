using Mitaro.Obscuring;
using ValviNia.Languages;

namespace ValviNia.Data
{
	/// <summary>
	/// Sound and music start on; Language None means not chosen yet (see Settings.Initialize).
	/// </summary>
	[PrefsData]
	public class SettingsData : ICryptedPrefsData
	{
		#region Fields

		[PrefsField] public bool Sound = true;
		[PrefsField] public bool Music = true;
		[PrefsField] public Language Language = Language.None;

		#endregion
	}
}
