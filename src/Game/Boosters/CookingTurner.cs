/*
 * Implements the Turner booster. Initialize walks a fixed path from cell (6,7) and caches the
 * cells it passes. Use spends one charge from the shared BoostersData, damages those cells as one
 * Sequential destroy group and shifts the first item's view. Change events from the data are
 * relayed through OnChange between Initialize and Dispose. Initialize must run before Use, because
 * Use reads the cached cells.
 */
using System;
using System.Collections.Generic;
using ValviNia.Counters;
using ValviNia.Data;
using ValviNia.Game.Destructions;
using ValviNia.Game.Field;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Items.View;
using ValviNia.Game.Operations;
using ValviNia.Game.Signals;
using Mitaro.Obscuring;
using Zenject;

namespace ValviNia.Game.Boosters
{
    public class CookingTurner : IBooster, IInitializable, IDisposable
    {
        private readonly CryptedDataHolder<BoostersData> _dataHolder;
        private readonly Field.Field _model;
        private readonly Field.Field.View _view;

        /// <summary>
        /// Filled once by Initialize in walk order; Use reads element 0, so the list must not be
        /// empty when Use runs.
        /// </summary>
        private readonly List<Cell> _cells = new List<Cell>();
        private readonly GroupMaker _groupMaker;
        private readonly Operator _operator;
        private readonly BoosterUsed _boosterUsed;

        public CookingTurner(Field.Field model, Operator @operator, GroupMaker groupMaker,
            CryptedDataHolder<BoostersData> dataHolder, Field.Field.View view, BoosterUsed boosterUsed)
        {
            _model = model;
            _operator = @operator;
            _groupMaker = groupMaker;
            _dataHolder = dataHolder;
            _view = view;
            _boosterUsed = boosterUsed;
        }

        public int OpenLevel => 2;

        public float Amount
        {
            get { return _dataHolder.Data.Turner; }
            // The count is stored as int, so the cast truncates any fraction.
            private set { _dataHolder.Data.Turner = (int) value; }
        }

        public string Header => "Turner";

        public bool WasUnlocked
        {
            get { return _dataHolder.Data.TurnerWasUnlocked; }
            // This setter writes to storage at once, while the Locked setter only changes the data
            // in memory.
            set
            {
                _dataHolder.Data.TurnerWasUnlocked = value;
                _dataHolder.Write();
            }
        }

        public bool Locked
        {
            get { return _dataHolder.Data.TurnerLocked; }
            private set { _dataHolder.Data.TurnerLocked = value; }
        }

        public BoosterType Type => BoosterType.Turner;

        public event Action OnChange;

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

            // The spent charge and the usage counter are saved by one Write after both change.
            _dataHolder.Data.BoostersUsed++;
            _dataHolder.Write();

            DestroyGroup group = _groupMaker.NewGroup(_cells);
            group.Type = GroupType.Sequential;

            ItemView cellView = _view[_cells[0].Item];
            // Moves the first cell's item view 2 units against Vector3.forward and keeps its x and
            // y.
            cellView.SetLocalPosition(cellView.transform.localPosition - UnityEngine.Vector3.forward * 2);

            _operator.GetFactory<DamageOperation.Factory>().Create(new List<DestroyGroup> {group}).UpdateModel();
        }

        public void Initialize()
        {
            _dataHolder.Data.OnDataChange += OnBoostersChange;

            // Each step applies x -= dy and y -= dx, so the starting direction (1, 0) walks y
            // downward: (6,7), (6,6), (6,5) and so on.
            int dx = 1;
            int dy = 0;

            int x = 6;
            int y = 7;

            const int length = 32;

            for (int i = 0; i < length; i++)
            {
                // When a position is rejected, the walk steps back to the last valid cell, turns
                // (dx, dy) into (-dy, dx) and steps once in the new direction. For example, if
                // (6,-1) is rejected, it returns to (6,0) and moves on to (5,0). The turns cycle
                // through x down, y up, x up, y down.
                if (!Field.Field.AreCoordsCorrect(x, y))
                {
                    x = x + dy;
                    y = y + dx;

                    int tmp = dx;
                    dx = -dy;
                    dy = tmp;

                    x = x - dy;
                    y = y - dx;
                    // A turn uses up one of the 32 iterations without adding a cell, and the new
                    // position is only checked on the next iteration.
                    continue;
                }
                _cells.Add(_model[x, y]);

                x = x - dy;
                y = y - dx;
            }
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
