/*
 * Keeps a static table of enabled achievements keyed by kind, which the constructor builds from
 * the injected list. Initialize overlays saved progress read from the JSON string in an encrypted
 * data holder. The static Unlock, Increment and Reset methods change entries in that table. Unlock
 * and Increment clear the _flushed flag, and Tick then writes the whole table back at most once
 * per second of frame time. Each new unlock raises an analytics event and then
 * AchievementUnlocked. Dispose writes the table regardless of pending changes. Because the table
 * is static, the static calls only see entries after an instance has been constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValviNia.Data;
using ValviNia.Data.JSON;
using ValviNia.Extensions;
using Mitaro.Obscuring;
using UnityEngine;
using Zenject;

namespace ValviNia.Achievements
{
    public class AchievementsManager : IInitializable, IDisposable, ITickable
    {
        private readonly CryptedDataHolder<AchievementsData> _data;

        /// <summary>
        /// Replaced wholesale by the constructor. Until then it is empty, so the static methods
        /// return early, false or null.
        /// </summary>
        private static Dictionary<Achievement.Kind, Achievement> _achievements =
            new Dictionary<Achievement.Kind, Achievement>();

        /// <summary>
        /// True means nothing is waiting to be saved. It starts true so Tick does no work until the
        /// first change.
        /// </summary>
        private static bool _flushed = true;

        /// <summary>
        /// Seconds of frame time accumulated since the last write, counted only while a change is
        /// pending.
        /// </summary>
        private double _timer;

        public AchievementsManager(IEnumerable<Achievement> achievements, CryptedDataHolder<AchievementsData> data)
        {
            _data = data;
            // Disabled achievements are dropped here, so every lookup treats them as unknown
            // kinds. ToDictionary throws if two enabled entries share a Type.
            _achievements = achievements.Where(x => x.Enabled).ToDictionary(item => item.Type, item => item);
        }

        public static List<Achievement> Achievements
        {
            get
            {
                // Builds a new list on each call, but its elements are the same objects the
                // manager mutates.
                return _achievements.Values.ToList();
            }
        }

        public void Initialize()
        {
            // The saved string is read into achievements the constructor already created. Saved
            // entries cannot add achievements.
            Read(_data.Data.Serialized);
        }

        public void Dispose()
        {
            Write();
        }

        public void Tick()
        {
            if (_flushed)
            {
                return;
            }

            // At 60 frames per second, the write comes about 60 ticks after the first change.
            // Later changes within that second share the same write.
            _timer += Time.deltaTime;

            if (_timer < 1d)
            {
                return;
            }

            _timer = 0d;
            Write();
            _flushed = true;
        }

        public static event Action<Achievement.Kind> AchievementUnlocked;

        public static void Unlock(Achievement.Kind kind)
        {
            if (!_achievements.ContainsKey(kind))
            {
                return;
            }

            var achievement = _achievements[kind];

            if (achievement.Unlocked)
            {
                return;
            }

            // Set before the event fires, so handlers already see the achievement as unlocked.
            achievement.Unlocked = true;
            _flushed = false;

            FireUnlocked(kind);
        }

        public static void Increment(Achievement.Kind kind, int value)
        {
            if (!_achievements.ContainsKey(kind))
            {
                return;
            }

            // A kind that maps to a plain Achievement casts to null and is ignored.
            var achievement = _achievements[kind] as IncrementalAchievement;

            if (achievement == null || achievement.Unlocked)
            {
                return;
            }

            // Progress is not clamped. For example, Current 5 plus value 3 against Total 7 gives
            // 8, which passes the check below and unlocks.
            achievement.Current += value;

            _flushed = false;

            if (achievement.Current < achievement.Total)
            {
                return;
            }

            achievement.Unlocked = true;

            FireUnlocked(kind);
        }

        public static void Reset(Achievement.Kind kind)
        {
            if (!_achievements.ContainsKey(kind))
            {
                return;
            }

            var achievement = _achievements[kind];

            // Unlocked achievements keep their progress. Only locked incremental ones go back to
            // zero.
            if (achievement.Unlocked)
            {
                return;
            }

            (achievement as IncrementalAchievement).IfNotNull(x =>
            {
                x.Current = 0;
                return;
            });
        }

        public static bool IsUnlocked(Achievement.Kind kind)
        {
            if (!_achievements.ContainsKey(kind))
            {
                return false;
            }

            return _achievements.ContainsKey(kind) && _achievements[kind].Unlocked;
        }

        public static Achievement GetAchievement(Achievement.Kind type)
        {
            // Returns null for unknown or disabled kinds.
            return _achievements.ContainsKey(type) ? _achievements[type] : null;
        }

        private static void FireUnlocked(Achievement.Kind kind)
        {
            // The analytics event is sent before subscribers run, using the enum name as its
            // label.
            Analytics.Events.Achievement(kind.ToString());

            if (AchievementUnlocked != null)
            {
                AchievementUnlocked.Invoke(kind);
            }
        }

        private void Read(string dataSerialized)
        {
            // A null or empty string means nothing was saved yet, so every achievement keeps its
            // defaults.
            if (string.IsNullOrEmpty(dataSerialized))
            {
                return;
            }

            JSON[] jsonAchievements = new JSON(dataSerialized).ToArray<JSON>("achievements");

            foreach (var jsonAchievement in jsonAchievements)
            {
                // The kind is stored as an int. Saved kinds missing from the table, including
                // disabled ones, are skipped.
                var type = (Achievement.Kind)jsonAchievement.ToInt("type");

                if (!_achievements.ContainsKey(type))
                {
                    continue;
                }

                _achievements[type].Read(jsonAchievement);
            }
        }

        private void Write()
        {
            var json = new JSON();

            // Every entry in the table is serialized by its own Write. Saved entries for kinds no
            // longer in the table are not carried over.
            json["achievements"] = _achievements.Values.Select(achievement => achievement.Write()).ToArray();

            _data.Data.Serialized = json.Serialized;
            // Setting Serialized alone only changes memory. This call persists the holder.
            _data.Write();
        }
    }
}
