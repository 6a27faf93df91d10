/*
 * Each frame, refills lives from elapsed real time and publishes the seconds left until the next
 * life as Amount. The stored Timer marks the start of the current refill period. Each whole period
 * that has passed since then adds one life, capped at MAX_LIVES, and moves the timer forward by
 * one period. At full lives Amount is 0; LivesCounter and the cooldown view read that as nothing
 * pending.
 */
using System;
using ValviNia.Data;
using Mitaro.Obscuring;
using Zenject;

namespace ValviNia.Counters
{
    public class LivesCooldownCounter : ICounter, ITickable
    {
        public event Action OnChange;

        private readonly CryptedDataHolder<LivesData> _dataHolder;

        public LivesCooldownCounter(CryptedDataHolder<LivesData> dataHolder)
        {
            _dataHolder = dataHolder;
        }

        public float Amount { get; private set; }

        public string Header { get { return "Time"; } }

        public void Tick()
        {
            // At full lives the timer is left as it is and OnChange still fires every frame.
            if (_dataHolder.Data.Lives >= Constants.MAX_LIVES)
            {
                Amount = 0;

                FireChangeEvent();

                return;
            }

            var then = _dataHolder.Data.Timer;

            // The time passed since the stored timer.
            var dif = DateTime.UtcNow - then;

            // For example, with 4000 s elapsed, two periods (at 1800 s and 3600 s) add two lives
            // and move the timer forward 3600 s. That leaves 400 s into the next period, so Amount
            // becomes 1400.
            if (dif.TotalSeconds >= Constants.SECONDS_FOR_LIFE)
            {
                var livesNum = 0;

                // Counts one life per full period passed, and moves the timer forward by that many
                // periods.
                for (var i = Constants.SECONDS_FOR_LIFE; i <= dif.TotalSeconds; i += Constants.SECONDS_FOR_LIFE)
                {
                    livesNum += 1;
                    then = then.AddSeconds(Constants.SECONDS_FOR_LIFE);
                }

                _dataHolder.Data.Lives = Math.Min(Constants.MAX_LIVES, _dataHolder.Data.Lives + livesNum);
                _dataHolder.Data.Timer = then;
                _dataHolder.Write();
            }

            dif = then.AddSeconds(Constants.SECONDS_FOR_LIFE) - DateTime.UtcNow;

            Amount = (float)dif.TotalSeconds;

            FireChangeEvent();
        }

        /// <summary>
        /// Returns the seconds until lives reach MAX_LIVES: missing lives × 1800, minus the time
        /// since the timer. For example, 3 lives and 600 s elapsed gives 2 × 1800 − 600 = 3000. At
        /// full lives the result is minus the elapsed time.
        /// </summary>
        public int GetFullCooldown()
        {
            var livesTimePassed = (int)(DateTime.UtcNow - _dataHolder.Data.Timer).TotalSeconds;
            var livesCoolDownForReceiving = (Constants.MAX_LIVES - _dataHolder.Data.Lives) * Constants.SECONDS_FOR_LIFE;
            return livesCoolDownForReceiving - livesTimePassed;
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
