/*
 * Exposes stored points as an ICounter and keeps the stored level in step with them. On each
 * points change it derives the level with Levels.PointsToLevel. If the level differs, it stores
 * and writes it, raises OnChange, and increments the level-based achievements by the levels
 * gained. OnChange fires only on a level change, not on every points change, so a view of this
 * counter refreshes only then.
 */
using System;
using ValviNia.Achievements;
using ValviNia.Data;
using Mitaro.Obscuring;
using Zenject;

namespace ValviNia.Counters
{
    public class ProgressCounter : ICounter, IInitializable, IDisposable
    {
        public event Action OnChange;

        private readonly CryptedDataHolder<ProgressData> _dataHolder;

        public ProgressCounter(CryptedDataHolder<ProgressData> dataHolder)
        {
            _dataHolder = dataHolder;
        }

        public float Amount { get { return _dataHolder.Data.Points; } }

        public string Header { get { return "Progress"; } }

        public ProgressData Data { get { return _dataHolder.Data; } }

        public void Initialize()
        {
            _dataHolder.Data.PointsChanged += OnDataChanged;
        }

        public void Dispose()
        {
            _dataHolder.Data.PointsChanged -= OnDataChanged;
        }

        private void OnDataChanged(int points)
        {
            UpdateLevel();
        }

        private void UpdateLevel()
        {
            // Zero or negative points leave the stored level untouched.
            if (_dataHolder.Data.Points <= 0)
                return;

            var level = Levels.PointsToLevel(_dataHolder.Data.Points);
            var oldLevel = _dataHolder.Data.Level;
            var dif = level - (int)oldLevel;

            // When the old level is 1 the gain is counted one higher; for example, going from 1 to
            // 3 increments the achievements by 3.
            if ((int)oldLevel == 1) dif += 1;

            if ((int)_dataHolder.Data.Level == level)
                return;

            _dataHolder.Data.Level = level;
            _dataHolder.Write();

            if (OnChange != null)
            {
                OnChange();
            }

            // A drop to a lower level is still stored and announced, but dif is negative, so no
            // achievement changes.
            if (dif > 0)
            {
                AchievementsManager.Increment(Achievement.Kind.FirstSteps, dif);
                AchievementsManager.Increment(Achievement.Kind.JustTheBeginning, dif);
                AchievementsManager.Increment(Achievement.Kind.NewChallengesAhead, dif);
                AchievementsManager.Increment(Achievement.Kind.StrongAvarage, dif);
                AchievementsManager.Increment(Achievement.Kind.PrettyGood, dif);
                AchievementsManager.Increment(Achievement.Kind.ToInfinityAndBeyond, dif);
            }
        }
    }
}
