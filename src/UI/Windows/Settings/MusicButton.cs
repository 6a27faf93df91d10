/*
 * Settings button that turns music on and off. A click only flips the Music setting. The cross
 * icon follows the setting through the Changed event, so it also updates when music is changed
 * elsewhere while the button is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.UI.Windows.Settings
{
    public class MusicButton : MonoBehaviour
    {
        [SerializeField] private GameObject _cross;
        
        [Inject] private Button _button;
        [Inject] private ValviNia.Settings _settings;

        private void Start()
        {
            // Sets the icon once at start, because the Changed subscription only reports later
            // changes.
            UpdateState(_settings.Music);
        }

        private void OnEnable()
        {
            _settings.Changed += SettingsOnChanged;
            _button.onClick.AddListener(OnClick);
        }

        private void SettingsOnChanged()
        {
            UpdateState(_settings.Music);
        }

        private void UpdateState(bool activated)
        {
            _cross.SetActive(!activated);
        }

        private void OnDisable()
        {
            _settings.Changed -= SettingsOnChanged;
            _button.onClick.RemoveAllListeners();
        }

        private void OnClick()
        {
            // The icon is not updated here; SettingsOnChanged does that when Settings raises
            // Changed.
            _settings.Music = !_settings.Music;
        }
    }
}
