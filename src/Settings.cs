/*
 * Exposes the sound, music and language preferences kept in an encrypted data holder. Each setter
 * writes the holder back and raises Changed, which Music listens to. Initialize picks a language
 * only when the stored one is None.
 */
namespace ValviNia
{
    using System;
    using ValviNia.Data;
    using ValviNia.Languages;
    using Mitaro.Obscuring;
    using UnityEngine;
    using Zenject;

    public class Settings : IInitializable
    {
        private readonly CryptedDataHolder<SettingsData> _data;

        public Settings(CryptedDataHolder<SettingsData> data)
        {
            _data = data;
        }

        public bool Sound
        {
            get => _data.Data.Sound;
            set
            {
                _data.Data.Sound = value;
                _data.Write();
                FireChanged();
            }
        }

        public Language Language
        {
            get => _data.Data.Language;
            set
            {
                _data.Data.Language = value;
                _data.Write();
                FireChanged();
            }
        }

        public bool Music
        {
            get => _data.Data.Music;
            set
            {
                _data.Data.Music = value;
                _data.Write();
                FireChanged();
            }
        }

        public event Action Changed;

        public void Initialize()
        {
            // A stored language choice is kept, and only None is replaced.
            if (_data.Data.Language != Language.None)
            {
                return;
            }

            // Assigning through the property also persists the value and fires Changed. For
            // example, a Russian system language gives Ru and any other language gives En.
            Language = Application.systemLanguage == SystemLanguage.Russian ? Language.Ru : Language.En;
        }

        private void FireChanged()
        {
            Changed?.Invoke();
        }
    }
}
