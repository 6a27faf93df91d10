/*
 * Cheat field that shows the Points value of the encrypted progress data and writes a new one.
 */
using ValviNia.Data;
using ValviNia.Game.Signals;
using DG.Tweening;
using Mitaro.Obscuring;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.Cheats
{
    public class ExpEditItem : CheatsEditItem
    {
        [Inject] private Button _button;
        [Inject] private TMP_InputField _input;

        [Inject] CryptedDataHolder<ProgressData> _data;
        public override void UpdateView()
        {
            _input.text = _data.Data.Points.ToString();
        }

        private void Start()
        {
            UpdateView();
        }

        private void OnEnable()
        {
            _button.onClick.AddListener(OnButton);
        }

        private void OnDisable()
        {
            _button.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Text like "12.5" fails int parsing and, like negatives, is ignored; valid input goes
        /// straight to Points and the field is not reloaded afterwards.
        /// </summary>
        private void OnButton()
        {
            int ammount;
            if (!int.TryParse(_input.text, out ammount)) return;
            if (ammount < 0) return;
            _data.Data.Points = ammount;
        }
    }
}
