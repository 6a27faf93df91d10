/*
 * Exposes the stored lives count as an ICounter. Whenever the data reports a lives change, it
 * re-raises that as OnChange and writes the data. It also watches the injected cooldown counter
 * and adds one life when the cooldown reports zero or less while lives are below MAX_LIVES.
 */
using System;
using ValviNia.Data;
using Mitaro.Obscuring;
using Zenject;

namespace ValviNia.Counters
{
    public class LivesCounter : ICounter, IInitializable, IDisposable
    {
        public event Action OnChange;

        private readonly ICounter _cooldown;
        private readonly CryptedDataHolder<LivesData> _dataHolder;

        public LivesCounter(CryptedDataHolder<LivesData> dataHolder, ICounter cooldown)
        {
            _dataHolder = dataHolder;
            _cooldown = cooldown;
        }

        public float Amount
        {
            get { return _dataHolder.Data.Lives; }
            // The setter truncates the float to int before storing it.
            private set { _dataHolder.Data.Lives = (int)value; }
        }

        public string Header { get { return "Lives"; } }

        public void Initialize()
        {
            _dataHolder.Data.OnLivesChange += OnChangeLives;
            _cooldown.OnChange += OnCooldownChange;
        }

        public void Dispose()
        {
            _dataHolder.Data.OnLivesChange -= OnChangeLives;
            _cooldown.OnChange -= OnCooldownChange;
        }

        private void OnChangeLives()
        {
            // The event fires before the write, so handlers see the new count before it is
            // persisted.
            FireChangeEvent();
            _dataHolder.Write();
        }

        private void OnCooldownChange()
        {
            // The MAX_LIVES check stops this from raising lives above the cap, since the cooldown
            // reports 0 on every frame at full lives.
            if (_cooldown.Amount <= 0 && Amount < Constants.MAX_LIVES)
            {
                AddLives(1);
            }
        }

        private void AddLives(int amount)
        {
            Amount += amount;

            _dataHolder.Write();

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
