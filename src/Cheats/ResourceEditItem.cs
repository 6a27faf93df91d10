/*
 * Cheat field for the resource of the type chosen in the inspector: it shows Resource.Get for that
 * type and writes new values with Resource.SetModel.
 */
using System.Globalization;
using ValviNia.Data;
using Mitaro.Obscuring;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.Cheats
{
    public class ResourceEditItem : CheatsEditItem
    {
        /// <summary>
        /// Chosen in the inspector; picks which resource this field reads and writes, so one class
        /// serves several fields.
        /// </summary>
        [SerializeField] private Resource.Type _type;
        [Inject] private Button _button;
        [Inject] private TMP_InputField _input;

        public override void UpdateView()
        {
            _input.text = Resource.Get(_type).ToString(NumberFormatInfo.InvariantInfo);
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
        /// Negative values are ignored and fractions are kept. The value is shown and parsed in
        /// invariant culture.
        /// </summary>
        private void OnButton()
        {
            float ammount;
            // NumberStyles.Float accepts surrounding spaces, a sign, a decimal point and an
            // exponent, so " 1e3" sets 1000.
            if (!float.TryParse(_input.text, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out ammount)) return;
            if (ammount < 0) return;
            Resource.SetModel(_type, ammount);
        }
    }
}
