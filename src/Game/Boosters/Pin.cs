/*
 * Implements the Pin booster. Use spends one charge from the shared BoostersData and finds the
 * most common color among colorable items on cells that have a Bottom. It then damages all cells
 * that the field reports for that color as one VerticalRoll group. Change events from the data are
 * relayed through OnChange between Initialize and Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValviNia.Counters;
using ValviNia.Data;
using ValviNia.Game.Destructions;
using ValviNia.Game.Field;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Operations;
using ValviNia.Game.Signals;
using Mitaro.Obscuring;
using Zenject;

namespace ValviNia.Game.Boosters
{
    public class Pin : IBooster, IInitializable, IDisposable
    {
        public event Action OnChange;

        private readonly CryptedDataHolder<BoostersData> _dataHolder;
        private readonly Field.Field _field;
        private readonly GroupMaker _groupMaker;
        private readonly Operator _operator;
        private readonly BoosterUsed _boosterUsed;

        public Pin(Field.Field field, Operator @operator, GroupMaker groupMaker, CryptedDataHolder<BoostersData> boostersData,
            BoosterUsed boosterUsed)
        {
            _field = field;
            _operator = @operator;
            _groupMaker = groupMaker;
            _dataHolder = boostersData;
            _boosterUsed = boosterUsed;
        }

        public float Amount
        {
            get { return _dataHolder.Data.Pin; }
            // The count is stored as int, so the cast truncates any fraction.
            private set { _dataHolder.Data.Pin = (int) value; }
        }

        public string Header => "Pin";

        public bool Locked
        {
            get { return _dataHolder.Data.PinLocked; }
            private set { _dataHolder.Data.PinLocked = value; }
        }

        public bool WasUnlocked
        {
            get { return _dataHolder.Data.PinWasUnlocked; }
            set
            {
                // This setter writes to storage at once, while the Locked setter only changes the
                // data in memory.
                _dataHolder.Data.PinWasUnlocked = value;
                _dataHolder.Write();
            }
        }

        public int OpenLevel => 4;

        public BoosterType Type => BoosterType.Pin;

        public void Use(Action callback = null)
        {
            // A locked or empty booster returns silently, before BoosterUsed fires or a charge is
            // taken.
            if (Locked)
            {
                return;
            }
            if (Amount <= 0)
            {
                return;
            }

            _boosterUsed.Fire(this);

            Amount--;

            _dataHolder.Data.BoostersUsed++;
            _dataHolder.Write();

            var colors = new Dictionary<ItemColor, int>();

            var cells = _field.GetAllCells();

            foreach (var cell in cells)
            {
                var colorable = cell.Item as IColorable;

                // Cells without a Bottom, and cells whose item has no color, are left out of the
                // count.
                if (cell.Bottom == null)
                {
                    continue;
                }
                if (colorable == null)
                {
                    continue;
                }
                var color = colorable.Color;
                if (!colors.ContainsKey(color))
                {
                    // Keys are added on first sight, so only colors that were actually counted
                    // appear.
                    colors.Add(color, 0);
                }
                colors[color]++;
            }
            // Takes the first enumerated pair whose count equals the maximum, so ties go to
            // enumeration order. With {Red: 3, Blue: 5, Green: 5}, either Blue or Green wins
            // depending on that order. If nothing was counted, the dictionary is empty and Key is
            // default(ItemColor).
            var maxCountColor = colors.FirstOrDefault(pair => pair.Value == colors.Max(other => other.Value)).Key;

            // The group comes from a separate GetSameColor query for the chosen color, not from
            // the cells counted above.
            DestroyGroup group = _groupMaker.NewGroup(_field.GetSameColor(maxCountColor));
            group.Type = GroupType.VerticalRoll;

            _operator.GetFactory<DamageOperation.Factory>().Create(new List<DestroyGroup> { group }).UpdateModel();
        }

        public void Initialize()
        {
            _dataHolder.Data.OnDataChange += OnBoostersChange;
        }

        public void Dispose()
        {
            _dataHolder.Data.OnDataChange -= OnBoostersChange;
        }

        private void OnBoostersChange()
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
