/*
 * A booster that spends one stored charge to shuffle the board. Its count, lock state and usage
 * total live in the shared encrypted boosters data. Use checks its guards, announces the use,
 * updates and saves the data, then runs a shuffle through the operator. Between Initialize and
 * Dispose, changes to that data are relayed to OnChange listeners.
 */
using System;
using ValviNia.Counters;
using ValviNia.Data;
using ValviNia.Game.Operations;
using ValviNia.Game.Signals;
using Mitaro.Obscuring;
using Zenject;

namespace ValviNia.Game.Boosters
{
    public class Blender : IBooster, IInitializable, IDisposable, ICounter
    {
        private readonly CryptedDataHolder<BoostersData> _dataHolder;
        private readonly BoosterUsed _boosterUsed;

        private Operator _operator;

        public event Action OnChange;

        public int OpenLevel { get { return 12; } }

        public float Amount
        {
            get { return _dataHolder.Data.Blender; }
            // The getter widens the stored int to float and this setter truncates it back, so
            // Amount-- on 3 stores 2.
            private set { _dataHolder.Data.Blender = (int) value; }
        }
        
        public string Header { get { return "Blender"; } }

        public bool WasUnlocked
        {
            get { return _dataHolder.Data.BlenderWasUnlocked; }
            set
            {
                _dataHolder.Data.BlenderWasUnlocked = value;
                // Writes at once; the private setters of Amount and Locked only change the data,
                // which is saved by a later Write.
                _dataHolder.Write();
            }
        }

        public bool Locked
        {
            get { return _dataHolder.Data.BlenderLocked; }
            private set { _dataHolder.Data.BlenderLocked = value; }
        }

        public BoosterType Type { get { return BoosterType.Blender; } }

        public Blender(Operator @operator, CryptedDataHolder<BoostersData> dataHolder, BoosterUsed boosterUsed)
        {
            _operator = @operator;
            _dataHolder = dataHolder;
            _boosterUsed = boosterUsed;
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
        
        public void Use(Action callback = null)
        {
            // A failed guard returns without invoking the callback; use is refused while the
            // operator is visualizing.
            if (Locked) return;
            if (_operator.Visualizing) return;
            if (Amount <= 0f) return;
            
            // The use is announced before the charge is spent and saved, so listeners run while
            // the data still shows the old count.
            _boosterUsed.Fire(this);

            Amount--;
            _dataHolder.Data.BoostersUsed++;
            _dataHolder.Write();

            _operator.GetFactory<ShuffleOperation.Factory>().Create().UpdateModel();
            
            if (callback != null) callback();
        }

        private void FireChangeEvent()
        {
            if (OnChange != null)
                OnChange();
        }
    }
}
