/*
 * Cheat field that shows the moves counter and requests a new move count through the SetMoves
 * signal.
 */
using System.Globalization;
using ValviNia.Game.Counters;
using ValviNia.Game.Signals;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.Cheats
{
    public class MovesEditItem : CheatsEditItem
    {
        [Inject] private Button _button;
        [Inject] private TMP_InputField _input;

        [Inject] MovesCounter _counter;
        [Inject] SetMoves _setMoves;
        public override void UpdateView()
        {
            _input.text = _counter.Amount.ToString(CultureInfo.InvariantCulture);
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
        /// Fractions are truncated, so 7.9 fires 7, and negatives are ignored. The counter is not
        /// written here; it changes only through whatever handles SetMoves.
        /// </summary>
        private void OnButton()
        {
            float ammount;
            if (!float.TryParse(_input.text, out ammount)) return;
            if (ammount < 0) return;
            _setMoves.Fire((int)ammount);
        }
    }
}
