/*
 * Settings button that switches the game language between English and Russian. After each switch,
 * and on Start, it shows the sprite that matches the current language.
 */
using ValviNia.Languages;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.UI.Windows.Settings
{
    [RequireComponent(typeof(Button))]
    public class LangButton : MonoBehaviour
    {
        
        [SerializeField] private Sprite[] _sprites;
        [SerializeField] private Image _icon;

        [Inject] private Button _button;
        [Inject] private ValviNia.Settings _settings;

        private void OnEnable()
        {
            _button.onClick.AddListener(OnClick);
        }
        
        private void OnDisable()
        {
            _button.onClick.RemoveAllListeners();
        }

        private void OnClick()
        {
            // Any language other than En switches to En, so the button only ever alternates
            // between the two.
            _settings.Language = _settings.Language == Language.En ? Language.Ru : Language.En;
            UpdateIcon();
        }

        private void Start()
        {
            UpdateIcon();
        }

        private void UpdateIcon()
        {
            // The language's numeric value is the sprite index, so _sprites needs an entry at each
            // value used.
            _icon.sprite = _sprites[(int)_settings.Language];
        }
    }
}
