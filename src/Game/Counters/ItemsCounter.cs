/*
 * Counts damaged plates and raises OnWin when the count reaches 56, then starts again from zero. A
 * finished field generation also resets the count.
 */
using System;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Signals;
using Zenject;

namespace ValviNia.Game.Counters
{
    public class ItemsCounter : IWinDetector, IInitializable, IDisposable
    {
        private const int MAX_PLATES = 56;
        private readonly FieldGenerateComplete _generateComplete;
        private int _platesDestroyed;
        public event Action OnWin;

        public ItemsCounter(
            ItemChanged itemDamaged,
            FieldGenerateComplete generateComplete)
        {
            _generateComplete = generateComplete;
            // This listener is added at construction, unlike the generation listener, and Dispose
            // removes only the generation one.
            itemDamaged.Listen(OnItemChanged);
        }

        public void Win()
        {
            if (OnWin != null) OnWin();
        }

        public void Initialize()
        {
            _generateComplete.Listen(OnGenerateComplete);
        }
        
        public void Dispose()
        {
            _generateComplete.Unlisten(OnGenerateComplete);
        }
        
        private void OnGenerateComplete()
        {
            _platesDestroyed = 0;
        }

        private void OnItemChanged(Item item)
        {
            if (item.Type == ItemType.Plate) PlateDamaged();
        }

        private void PlateDamaged()
        {
            _platesDestroyed++;
            
            // Example: the 56th plate makes the count 56, which is not below MAX_PLATES, so the
            // count resets and Win fires.
            if (_platesDestroyed < MAX_PLATES) return;

            _platesDestroyed = 0;
            Win();
        }
    }
}
