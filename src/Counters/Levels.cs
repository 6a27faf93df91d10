/*
 * Converts between points and levels and hands out per-level rewards. A static threshold table
 * covers levels 2 to 9, and a geometric formula covers higher levels. Once initialized, the class
 * listens for level changes on the progress data. It grants the reward of every level after the
 * stored previous level up to the new one, then records the new level as previous. A reward either
 * clears a lock flag and writes that data holder, or adds a quantity of a resource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValviNia.Data;
using ValviNia.Sprites;
using Mitaro.Obscuring;
using UnityEngine;
using Zenject;
using Resource = ValviNia.Resource;

namespace ValviNia.Counters
{
    public class Levels : IInitializable, IDisposable
    {
        private readonly CryptedDataHolder<BoostersData> _boosters;
        private readonly CryptedDataHolder<WheelData> _wheel;
        private readonly CryptedDataHolder<ProgressData> _data;

        /// <summary>
        /// Indexed by level: indices 0 and 1 give nothing, so the first reward comes at level 2.
        /// The list has 51 entries (indices 0 to 50), so level 50 gets the 500 coins and higher
        /// levels get nothing. Unlock entries carry -1, which GiveReward never reads.
        /// </summary>
        private List<KeyValuePair<Reward, int>> _rewards = new List<KeyValuePair<Reward, int>>
        {
            new KeyValuePair<Reward, int>(Reward.None, 0),
            new KeyValuePair<Reward, int>(Reward.None, 0),
            new KeyValuePair<Reward, int>(Reward.UnlockTurner, -1),
            new KeyValuePair<Reward, int>(Reward.Turner, 3),
            new KeyValuePair<Reward, int>(Reward.UnlockPin, -1),
            new KeyValuePair<Reward, int>(Reward.Pin, 3),
            new KeyValuePair<Reward, int>(Reward.Coins, 50),
            new KeyValuePair<Reward, int>(Reward.Lives, 1),
            new KeyValuePair<Reward, int>(Reward.UnlockTimeTrial, -1),
            new KeyValuePair<Reward, int>(Reward.Coins, 50),
            new KeyValuePair<Reward, int>(Reward.Lives, 1),
            new KeyValuePair<Reward, int>(Reward.Lives, 1),
            new KeyValuePair<Reward, int>(Reward.UnlockBlender, -1),
            new KeyValuePair<Reward, int>(Reward.Blender, 3),
            new KeyValuePair<Reward, int>(Reward.Coins, 50),
            new KeyValuePair<Reward, int>(Reward.UnlockWheel, -1),
            new KeyValuePair<Reward, int>(Reward.Lives, 1),
            new KeyValuePair<Reward, int>(Reward.Coins, 50),
            new KeyValuePair<Reward, int>(Reward.FreeSpin, 1),
            new KeyValuePair<Reward, int>(Reward.Coins, 50),
            new KeyValuePair<Reward, int>(Reward.Lives, 5),
            new KeyValuePair<Reward, int>(Reward.Lives, 1),
            new KeyValuePair<Reward, int>(Reward.Coins, 50),
            new KeyValuePair<Reward, int>(Reward.FreeSpin, 1),
            new KeyValuePair<Reward, int>(Reward.Coins, 50),
            new KeyValuePair<Reward, int>(Reward.Lives, 1),
            new KeyValuePair<Reward, int>(Reward.Coins, 50),
            new KeyValuePair<Reward, int>(Reward.Lives, 1),
            new KeyValuePair<Reward, int>(Reward.Coins, 50),
            new KeyValuePair<Reward, int>(Reward.FreeSpin, 1),
            new KeyValuePair<Reward, int>(Reward.Coins, 200),
            new KeyValuePair<Reward, int>(Reward.Lives, 1),
            new KeyValuePair<Reward, int>(Reward.Coins, 50),
            new KeyValuePair<Reward, int>(Reward.Lives, 1),
            new KeyValuePair<Reward, int>(Reward.Coins, 50),
            new KeyValuePair<Reward, int>(Reward.Lives, 5),
            new KeyValuePair<Reward, int>(Reward.FreeSpin, 1),
            new KeyValuePair<Reward, int>(Reward.Coins, 50),
            new KeyValuePair<Reward, int>(Reward.Lives, 1),
            new KeyValuePair<Reward, int>(Reward.Coins, 50),
            new KeyValuePair<Reward, int>(Reward.Lives, 10),
            new KeyValuePair<Reward, int>(Reward.Coins, 50),
            new KeyValuePair<Reward, int>(Reward.FreeSpin, 1),
            new KeyValuePair<Reward, int>(Reward.Coins, 50),
            new KeyValuePair<Reward, int>(Reward.Lives, 1),
            new KeyValuePair<Reward, int>(Reward.Coins, 50),
            new KeyValuePair<Reward, int>(Reward.FreeSpin, 1),
            new KeyValuePair<Reward, int>(Reward.Coins, 50),
            new KeyValuePair<Reward, int>(Reward.Lives, 1),
            new KeyValuePair<Reward, int>(Reward.Coins, 50),
            new KeyValuePair<Reward, int>(Reward.Coins, 500)
        };
      
        public Levels(CryptedDataHolder<BoostersData> boosters, CryptedDataHolder<WheelData> wheel,
            CryptedDataHolder<ProgressData> data)
        {
            _boosters = boosters;
            _wheel = wheel;
            _data = data;
        }

        public KeyValuePair<Reward, int> this[int level]
        {
            get
            {
                // An out-of-range level yields a default pair. Its key is enum value 0, which is
                // Coins rather than None, and its quantity is 0.
                if (level < 0 || level >= _rewards.Count) return new KeyValuePair<Reward, int>();

                return _rewards[level];
            }
        }

        /// <summary>
        /// GiveReward casts Coins through FreeSpin straight to Resource.Type by numeric value, so
        /// those members' values must line up with that type's.
        /// </summary>
        [ProvideSprite]
        public enum Reward
        {
            None = -1,
            Coins,
            Lives,
            Pin,
            Blender,
            Turner,
            FreeSpin,
            UnlockTurner,
            UnlockPin,
            UnlockBlender,
            UnlockTimeTrial,
            UnlockWheel
        }

        /// <summary>
        /// Entry i is the points needed to reach level i + 2; level 1 needs 0. So level 2 needs 250
        /// and level 9 needs 9537. The last value equals the formula in LevelToPoints at level 9
        /// (2000 × 1.25^7 ≈ 9536.7, rounded to 9537), so the curve joins smoothly.
        /// </summary>
        private static readonly List<int> _hardCoded = new List<int>
        {
            250,
            560,
            1000,
            1500,
            1900,
            3000,
            4500,
            9537
        };

        /// <summary>
        /// Points must strictly exceed a threshold to reach that level. For example, 250 points
        /// gives level 1, 251 gives level 2, and 600 gives level 3 (the last threshold below it is
        /// 560, at index 1). Zero or negative points give level 1.
        /// </summary>
        public static int PointsToLevel(int points)
        {
            if (points < _hardCoded.Max())
            {
                return _hardCoded.Any(x => x < points) ? _hardCoded.FindLastIndex(x => points > x) + 2 : 1;
            }

            var level = 0;

            // Above the table, this counts up while the next level's requirement is still below
            // the points. For example, 12000 points passes level 10 (11921) but not level 11
            // (14901), so the result is 10.
            while (true)
            {
                if (LevelToPoints(level + 1) < points)
                    level++;
                else
                    break;
            }

            return level;
        }

        /// <summary>
        /// Level 1 and below cost 0, and levels 2 to 9 read the table. From level 10 up the cost is
        /// 2000 × 1.25^(level − 2), rounded; for example, level 10 costs 11921.
        /// </summary>
        public static int LevelToPoints(int level)
        {
            if (level <= 1)
                return 0;

            if (level - 2 < _hardCoded.Count)
            {
                return _hardCoded[level - 2];
            }

            return Mathf.RoundToInt(Mathf.Pow(1.25f, level - 2) * Constants.FIRST_LEVEL_EXP);
        }

        private void GiveReward(int level)
        {
            // Levels with no table entry give nothing.
            if (level < 0 || level >= _rewards.Count) return;

            var reward = _rewards[level].Key;
            var quantity = _rewards[level].Value;
          
            // Each unlock writes its own data holder immediately. Resource rewards go through
            // Resource.AddModel with the table quantity.
            switch (reward)
            {
                case Reward.None:
                    return;
                case Reward.UnlockTurner:
                    _boosters.Data.TurnerLocked = false;
                    _boosters.Write();
                    break;
                case Reward.UnlockPin:
                    _boosters.Data.PinLocked = false;
                    _boosters.Write();
                    break;
                case Reward.UnlockBlender:
                    _boosters.Data.BlenderLocked = false;
                    _boosters.Write();
                    break;
                case Reward.Coins:
                case Reward.Lives:
                case Reward.Pin:
                case Reward.Blender:
                case Reward.Turner:
                case Reward.FreeSpin:
                    Resource.AddModel((Resource.Type)reward, quantity);
                    break;
                case Reward.UnlockWheel:
                    _wheel.Data.Locked = false;
                    _wheel.Write();
                    break;
                case Reward.UnlockTimeTrial:
                    // This reward only logs; no data is changed.
                    Debug.Log("reward = " + reward);
                    break;
            }
        }

        public void Initialize()
        {
            _data.Data.LevelChanged += OnLevelChanged;
        }

        /// <summary>
        /// The stored PreviousLevel is the baseline rather than a value from the event, so every
        /// skipped level is rewarded once. For example, previous 3 and new 6 grants levels 4, 5 and
        /// 6, then stores 6. A drop or no change grants nothing and leaves PreviousLevel unchanged.
        /// </summary>
        private void OnLevelChanged(int newLevel)
        {
            var oldLevel = _data.Data.PreviousLevel;
            var dif = newLevel - (int)oldLevel;

            if (dif <= 0) return;

            for (var i = (int)oldLevel + 1; i <= newLevel; i++)
            {
                GiveReward(i);
            }

            _data.Data.PreviousLevel = newLevel;
        }

        public void Dispose()
        {
            _data.Data.LevelChanged -= OnLevelChanged;
        }
    }
}
