/*
 * Cheat button that, while enabled, calls CloudSave.Delete each time its injected Button is
 * clicked, removing the cloud save.
 */
using ValviNia.GPGS;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.Cheats
{
    public class ClearCloudButton : MonoBehaviour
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
            CloudSave.Delete();
        }
    }
}
