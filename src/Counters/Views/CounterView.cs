/*
 * Base for UI views that show a counter's Amount in a TextMeshPro text. The text is set on Start
 * and again whenever the injected counter raises OnChange while the view is enabled. A FormatText
 * handler, if any, formats the number; otherwise the number is printed with the invariant culture.
 */
using System;
using System.Globalization;
using TMPro;
using UnityEngine;
using Zenject;

namespace ValviNia.Counters.Views
{
    public abstract class CounterView : MonoBehaviour
    {
        [SerializeField] protected TextMeshProUGUI AmountText;

        [Inject] private ICounter _counter;

        /// <summary>
        /// With several handlers attached, the last handler's return value is used, as with any
        /// multicast delegate.
        /// </summary>
        public event Func<float, string> FormatText;

        public ICounter Counter { get { return _counter; } }

        /// <summary>
        /// Calls Start, so a subclass override of Start also runs here.
        /// </summary>
        public void ForceUpdate()
        {
            Start();
        }

        protected virtual void OnAmountChange()
        {
            UpdateText();
        }

        protected virtual void Start()
        {
            UpdateText();
        }

        protected virtual void UpdateText()
        {
            if (_counter == null)
            {
                return;
            }

            if (AmountText == null)
            {
                return;
            }

            AmountText.text = FormatText != null ? FormatText(_counter.Amount) : _counter.Amount.ToString(CultureInfo.InvariantCulture);
        }

        protected virtual void OnEnable()
        {
            _counter.OnChange += OnAmountChange;
        }

        protected virtual void OnDisable()
        {
            _counter.OnChange -= OnAmountChange;
        }
    }
}
