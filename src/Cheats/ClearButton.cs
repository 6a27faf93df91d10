/*
 * Cheat button that, while enabled, calls CryptedPrefs.DeleteAll each time its injected Button is
 * clicked, erasing that store.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Mitaro.Obscuring;

namespace ValviNia.Cheats
{
    public class ClearButton : MonoBehaviour
    {
        [Inject] private Button _button;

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
            CryptedPrefs.DeleteAll();
        }
    }
}
