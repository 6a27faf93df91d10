/*
 * Palette button for tile cheats: it carries an ItemColor set in the inspector, takes its Image
 * sprite in Awake to serve as the mode icon, and raises OnClick with itself when its Button is
 * pressed while enabled.
 */
using System;
using ValviNia.Game.Items.Model;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.Cheats
{
    [RequireComponent(typeof(Button))]
    public class TileCheatsColor : MonoBehaviour
    {
        /// <summary>
        /// Color applied to each selected item while this button's mode is armed.
        /// </summary>
        public ItemColor Color;

        private Button _button;

        public Sprite Sprite { get; private set; }

        public event Action<TileCheatsColor> OnClick;
        private void Awake()
        {
            _button = GetComponent<Button>();
            Sprite = GetComponent<Image>().sprite;
        }

        private void OnEnable()
        {
            _button.onClick.AddListener(OnButtonClick);
        }

        private void OnDisable()
        {
            _button.onClick.RemoveAllListeners();
        }

        private void OnButtonClick()
        {
            if (OnClick != null) OnClick(this);
        }
    }
}
