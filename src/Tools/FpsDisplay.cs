/*
 * Component that, once started, hands one message with empty text to the injected GuiDrawer, which
 * Tools.Installer places on the same root object.
 */
using UnityEngine;
using Zenject;

namespace ValviNia.Tools
{
    public class FpsDisplay : MonoBehaviour
    {
        [Inject]
        private GuiDrawer _drawer;
        // ReSharper disable once InconsistentNaming
        private float _deltaTime;
        private readonly GuiDrawer.Message _message = new GuiDrawer.Message(string.Empty);
        
        private void Start()
        {
            _drawer.Draw(_message);
        }

        private void Update()
        {
        }
    }
}
