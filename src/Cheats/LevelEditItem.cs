/*
 * Cheat field that shows the progress data's Level and sets progress from a typed level.
 */
using ValviNia.Counters;
using ValviNia.Data;
using ValviNia.Game.Counters;
using ValviNia.Game.Signals;
using DG.Tweening;
using Mitaro.Obscuring;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.Cheats
{
    public class LevelEditItem : CheatsEditItem
    {
        [Inject] private Button _button;
        [Inject] private TMP_InputField _input;

        [Inject] CryptedDataHolder<ProgressData> _data;
        public override void UpdateView()
        {
            _input.text = _data.Data.Level.ToString();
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
        /// Input is parsed as float and truncated, so 3.7 means level 3. Points become
        /// Levels.LevelToPoints of that level plus one; Level itself only goes down, e.g. typing 2
        /// at level 5 sets Level to 2, while typing 8 at level 5 leaves Level at 5.
        /// </summary>
        private void OnButton()
        {
            float ammount;
            if (!float.TryParse(_input.text, out ammount)) return;
            if (ammount <= 0) return;
            _data.Data.Points = Levels.LevelToPoints((int)ammount) + 1;
            if(_data.Data.Level>(int)ammount) _data.Data.Level = (int)ammount;
        }
    }
}
