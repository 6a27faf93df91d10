/*
 * Cheat button that, while enabled, calls Win on the injected win detector each time its injected
 * Button is clicked.
 */
using ValviNia.Game.Counters;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.Cheats
{
    public class WinButton : MonoBehaviour
    {
        [Inject] private Button _button;

        [Inject] private IWinDetector _detector;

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
            _detector.Win();
        }
    }
}
