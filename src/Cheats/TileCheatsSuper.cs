/*
 * Cheats-screen tile that caches its Image sprite on Awake and, while enabled, forwards clicks on
 * its injected Button as OnClick carrying itself, so a listener can read its Sprite and SuperType.
 */
using System;
using ValviNia.Game.Items.Model;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.Cheats
{
    public class TileCheatsSuper : MonoBehaviour
    {
        public event Action<TileCheatsSuper> OnClick;

        [Inject] private Button _button;

        public Sprite Sprite { get; private set; }

        public SuperType SuperType;

        private void Awake()
        {
            Sprite = GetComponent<Image>().sprite;
        }

        private void OnEnable()
        {
            _button.onClick.AddListener(OnButtonClick);
        }

        private void OnDisable()
        {
            // RemoveAllListeners clears every listener on the button, not only the one added in
            // OnEnable.
            _button.onClick.RemoveAllListeners();
        }

        private void OnButtonClick()
        {
            if (OnClick != null)
            {
                OnClick(this);
            }
        }
    }
}
