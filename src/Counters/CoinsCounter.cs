/*
 * Exposes the stored coin balance as an ICounter and re-raises the currency data's change event as
 * OnChange, so views refresh when coins change. Initialize subscribes and Dispose unsubscribes.
 */
using System;
using ValviNia.Data;
using Mitaro.Obscuring;
using Zenject;

namespace ValviNia.Counters
{
    public class CoinsCounter : ICounter, IInitializable, IDisposable
    {
        public event Action OnChange;

        private readonly CryptedDataHolder<CurrencyData> _dataHolder;

        public CoinsCounter(CryptedDataHolder<CurrencyData> dataHolder)
        {
            _dataHolder = dataHolder;
        }

        /// <summary>
        /// Reads through to the data holder on every call, so the value is never cached here.
        /// </summary>
        public float Amount { get { return _dataHolder.Data.Coins; } }

        public string Header
        {
            get { return "Coins"; }
        }

        public void Initialize()
        {
            _dataHolder.Data.OnDataChange += OnDataChange;
        }

        public void Dispose()
        {
            _dataHolder.Data.OnDataChange -= OnDataChange;
        }

        private void OnDataChange()
        {
            FireChangeEvent();
        }

        private void FireChangeEvent()
        {
            if (OnChange != null)
            {
                OnChange();
            }
        }
    }
}
