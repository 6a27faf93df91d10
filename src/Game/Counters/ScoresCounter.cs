/*
 * Accumulates score from item-change signals and raises OnChange after each addition. In TimeTrial
 * only plates score.
 */
using System;
using ValviNia.Counters;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Signals;
using Zenject;

namespace ValviNia.Game.Counters
{
    public class ScoresCounter : ICounter, IInitializable, IDisposable
    {
        private readonly ItemChanged _itemChanged;
        public float Amount { get; private set; }

        public string Header
        {
            get { return "Scores"; }
        }

        public event Action OnChange;

        public ScoresCounter(ItemChanged itemChanged)
        {
            _itemChanged = itemChanged;
        }

        public void Initialize()
        {
            _itemChanged.Listen(OnItemChanged);
        }

        public void Dispose()
        {
            _itemChanged.Unlisten(OnItemChanged);
        }

        private void OnItemChanged(Item item)
        {
            if (GameParameters.Mode == GameMode.TimeTrial &&
                item.Type != ItemType.Plate)
            {
                return;
            }

            // Each scoring item adds its Cost plus the multiplier; for example, cost 10 with
            // multiplier 2 adds 12.
            OnItemChanged(item.Cost + GameParameters.Multiplier);
            FireChangeEvent();
        }

        private void FireChangeEvent()
        {
            if (OnChange != null) OnChange();
        }

        /// <summary>
        /// The int overload is chosen by the argument type. It only adds and does not raise
        /// OnChange.
        /// </summary>
        private void OnItemChanged(int points)
        {
            Amount += points;
        }
    }
}
