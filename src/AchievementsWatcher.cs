/*
 * Connects the achievement manager to the rest of the game. On Initialize it subscribes to window
 * and room signals, the unlock event and the Google Play Games login. If already signed in, it
 * pushes local unlocks to the service. It then updates the login-based achievements from the
 * stored last-entry time. Each unlock shows a popup, and the matching resource reward is granted
 * only once the popup completes. Every room change saves both data holders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ValviNia.Achievements;
using ValviNia.UI.Windows;
using Mitaro.Obscuring;
using UnityEngine;
using Zenject;
using Achievement = ValviNia.Achievements.Achievement;
using WaitForEndOfFrame = UnityEngine.WaitForEndOfFrame;

namespace ValviNia
{
    public class AchievementsWatcher : IInitializable, IDisposable
    {
        private readonly MonoView _view;

        private readonly Signals.WindowOpen _windowOpen;
        private readonly Rooms.Signals.RoomChanged _roomChanged;
        private readonly AchievementPopup _popup;

        private readonly CryptedDataHolder<Data.AchievementsData> _achievementsData;
        private readonly CryptedDataHolder<Data.MiscData> _miscData;

        /// <summary>
        /// Pairs a resource type with an amount, granted once when the matching achievement
        /// unlocks.
        /// </summary>
        public class Reward
        {
            public readonly Resource.Type Type;
            public readonly int Amount;

            public Reward(Resource.Type type, int amount)
            {
                Type = type;
                Amount = amount;
            }
        }

        /// <summary>
        /// Kinds missing from this table give no reward; GetReward returns null for them.
        /// </summary>
        private readonly Dictionary<Achievement.Kind, Reward> _rewards = new Dictionary<Achievement.Kind, Reward>
        {
            { Achievement.Kind.FirstSteps, new Reward(Resource.Type.Lives, 1) },
            { Achievement.Kind.JustTheBeginning, new Reward(Resource.Type.Coins, 400) },
            { Achievement.Kind.NewChallengesAhead, new Reward(Resource.Type.Lives, 5) },
            { Achievement.Kind.StrongAvarage, new Reward(Resource.Type.Coins, 1000) },
            { Achievement.Kind.PrettyGood, new Reward(Resource.Type.Coins, 1500) },
            { Achievement.Kind.ToInfinityAndBeyond, new Reward(Resource.Type.Coins, 2000) },
            { Achievement.Kind.TimeFlies, new Reward(Resource.Type.Lives, 5) },
            { Achievement.Kind.Match3Expert, new Reward(Resource.Type.Turner, 5) },
            { Achievement.Kind.NewRecord, new Reward(Resource.Type.Lives, 1) },
        };

        public AchievementsWatcher(
            Signals.WindowOpen windowOpen,
            Rooms.Signals.RoomChanged roomChanged,
            CryptedDataHolder<Data.AchievementsData> achievementsData,
            CryptedDataHolder<Data.MiscData> miscData,
            AchievementPopup popup,
            MonoView view)
        {
            _windowOpen = windowOpen;
            _roomChanged = roomChanged;
            _achievementsData = achievementsData;
            _miscData = miscData;
            _popup = popup;
            _view = view;
        }

        public void Initialize()
        {
            _windowOpen.Listen(OnWindowOpen);
            _roomChanged.Listen(OnRoomChanged);

            AchievementsManager.AchievementUnlocked += OnNewAchievement;

            GPGS.Services.Login += ServicesOnLogin;

            // If the player is already signed in, sync now. Otherwise ServicesOnLogin runs the
            // same sync after login.
            if (GPGS.Services.Auth)
            {
                SyncWithGoogle(0, AchievementsManager.Achievements.Where(item => item.Unlocked).ToList());
            }

            HandleAchievementsProgress();
        }

        public void Dispose()
        {
            _windowOpen.Unlisten(OnWindowOpen);
            _roomChanged.Unlisten(OnRoomChanged);

            AchievementsManager.AchievementUnlocked -= OnNewAchievement;

            GPGS.Services.Login -= ServicesOnLogin;
        }

        public Reward GetReward(Achievement.Kind type)
        {
            return _rewards.ContainsKey(type) ? _rewards[type] : null;
        }

        private void ServicesOnLogin()
        {
            SyncWithGoogle(0, AchievementsManager.Achievements.Where(item => item.Unlocked).ToList());
        }

        /// <summary>
        /// Authentication is checked before each step, so losing the session stops the chain.
        /// </summary>
        private void SyncWithGoogle(int index, List<Achievement> list)
        {
            if (!GPGS.Services.Auth)
            {
                return;
            }

            _view.StartCoroutine(SyncAchievement(index, list));
        }

        /// <summary>
        /// Handles one achievement per frame, then starts a new coroutine for the next index. With
        /// 3 items, indexes 0, 1 and 2 are processed, and index 3 stops because the count 3 is less
        /// than 4.
        /// </summary>
        private IEnumerator SyncAchievement(int index, List<Achievement> list)
        {
            if (list.Count < index + 1)
            {
                yield break;
            }

            var local = list[index];

            // Only achievements the service does not already report as unlocked are sent.
            if (local.Unlocked && !GPGS.Achievements.IsUnlocked(Achievement.Convert(local.Type)))
            {
                GPGS.Achievements.Unlock(Achievement.Convert(local.Type));
            }

            yield return new WaitForEndOfFrame();

            SyncWithGoogle(++index, list);
        }

        private void HandleAchievementsProgress()
        {
            // An absence of 30 days or more, measured from the stored last entry, unlocks
            // Comeback.
            if ((DateTime.Now - _miscData.Data.LastEnter).TotalDays >= 30)
            {
                AchievementsManager.Unlock(Achievement.Kind.Comeback);
            }

            // A last entry before yesterday breaks the streak, one yesterday extends it, and a
            // later entry today leaves it as it is.
            if (_miscData.Data.LastEnter.Date < DateTime.Today.AddDays(-1))
            {
                // Reset skips achievements that are already unlocked, so a completed streak
                // survives a missed day.
                AchievementsManager.Reset(Achievement.Kind.WeekInCandyWorld);
                AchievementsManager.Reset(Achievement.Kind.NonStopForAMonth);
                AchievementsManager.Reset(Achievement.Kind.SixMonthsInCandyWorld);
                AchievementsManager.Reset(Achievement.Kind.AYearAmongCandies);
            }
            else if (_miscData.Data.LastEnter.Date == DateTime.Today.AddDays(-1))
            {
                // Each counts one more consecutive day. Each unlocks once its Current reaches its
                // Total.
                AchievementsManager.Increment(Achievement.Kind.WeekInCandyWorld, 1);
                AchievementsManager.Increment(Achievement.Kind.NonStopForAMonth, 1);
                AchievementsManager.Increment(Achievement.Kind.SixMonthsInCandyWorld, 1);
                AchievementsManager.Increment(Achievement.Kind.AYearAmongCandies, 1);
            }

            // Stored after the checks, so a second start on the same day matches neither branch.
            _miscData.Data.LastEnter = DateTime.Now;
            _miscData.Write();
        }

        private void OnNewAchievement(Achievement.Kind type)
        {
            // The reward is granted from the popup's completion callback, not at the moment of
            // unlock.
            _popup.SetAchievement(type).OnComplete(() => { CheckReward(type); }).Show();
            GPGS.Achievements.Unlock(Achievement.Convert(type));
        }

        private void OnWindowOpen(Window window)
        {
            if (window is FaqWindow)
            {
                // Curious counts how many times the FAQ window is opened.
                AchievementsManager.Increment(Achievement.Kind.Curious, 1);
            }
        }

        private void OnRoomChanged(string room)
        {
            // Saves both holders on every room change, independent of the manager's one-second
            // timed write.
            _achievementsData.Write();
            _miscData.Write();
        }

        private void CheckReward(Achievement.Kind type)
        {
            var reward = GetReward(type);

            if (reward == null)
            {
                return;
            }

            // AddModel and ShowView are both given the same type and amount.
            Resource.AddModel(reward.Type, reward.Amount);
            Resource.ShowView(reward.Type, reward.Amount);
        }
    }
}
