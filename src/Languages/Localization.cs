/*
 * Texts are cached in a static table that the first GetText call fills. Switching language
 * therefore only changes which column is read. The Settings passed to the constructor are kept
 * statically, and between Initialize and Dispose its Changed event is forwarded as
 * LanguageChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace ValviNia.Languages
{
	public enum Language
	{
		None,
		Ru,
		En
	}

	/// <summary>
	/// Texts in the language of Settings, read from Resources/Localization: one line per item,
	/// "Item<TAB>English<TAB>Russian". Until Settings exists the language is None and English is used.
	/// </summary>
	public class Localization : IInitializable, IDisposable
	{
		private static Settings _settings;
		private static Dictionary<LocalizationItem, string[]> _texts;

		public Localization(Settings settings)
		{
			_settings = settings;
		}

		public static event Action LanguageChanged;

		public static Language CurrentLanguage
		{
			get { return _settings != null ? _settings.Language : Language.None; }
		}

		public static string GetText(LocalizationItem item)
		{
			if (_texts == null)
			{
				Load();
			}

			// Column 1 is Russian and column 0 is English, so both None and En read English. An
			// item missing from the file throws KeyNotFoundException.
			return _texts[item][CurrentLanguage == Language.Ru ? 1 : 0];
		}

		public void Initialize()
		{
			_settings.Changed += OnSettingsChanged;
		}

		public void Dispose()
		{
			_settings.Changed -= OnSettingsChanged;
		}

		private static void Load()
		{
			_texts = new Dictionary<LocalizationItem, string[]>();

			foreach (var line in Resources.Load<TextAsset>("Localization").text.Split('\n'))
			{
				var parts = line.TrimEnd('\r').Split('\t');
				// Lines with fewer than three tab-separated parts, such as a trailing empty line,
				// are skipped, and extra parts are ignored.
				if (parts.Length < 3) continue;

				// Enum.Parse throws on an unknown item name. If a name repeats, its last line
				// wins. A written backslash-n becomes a real line break.
				_texts[(LocalizationItem) Enum.Parse(typeof(LocalizationItem), parts[0])] =
					new[] {parts[1].Replace("\\n", "\n"), parts[2].Replace("\\n", "\n")};
			}
		}

		private static void OnSettingsChanged()
		{
			if (LanguageChanged != null) LanguageChanged();
		}
	}
}
