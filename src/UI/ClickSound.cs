/*
 * Plays a configurable sound on every click of the Button that Zenject injects.
 */
using ValviNia.SoundFX;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.UI
{
    [RequireComponent( typeof(Button) )]
    public class ClickSound : MonoBehaviour
    {
        private Button _button;
        /// <summary>
        /// Defaults to the standard click track; the serialized field lets each button pick
        /// another.
        /// </summary>
        [SerializeField] private Track.Name _clickTrack = Track.Name.ButtonClick;
        
        [Inject]
        private void Construct (Button button)
        {
            _button = button;
        }
        
        /// <summary>
        /// Adding the listener on enable and removing it on disable keeps one listener while the
        /// object is active and none while it is disabled.
        /// </summary>
        private void OnEnable ()
        {
            _button.onClick.AddListener(OnClick);
        }

        private void OnDisable ()
        {
            _button.onClick.RemoveListener(OnClick);
        }

        private void OnClick ()
        {
            Sounds.Play(_clickTrack);
        }
    }
}
