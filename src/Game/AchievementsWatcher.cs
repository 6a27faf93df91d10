/*
 * Turns game signals into achievement progress: each handler increments, resets or unlocks kinds
 * through AchievementsManager, and a looping timer adds play-time progress. Initialize subscribes
 * every handler and starts the timer. Dispose unsubscribes them, resets the timer and color-combo
 * kinds, reports pending hit counts and stops the timer. ReportLevelWin and ReportLevelStart are
 * not tied to any signal here, and ReportLevelWin reads and then clears the per-level state. Many
 * kinds work as streaks: wins build them and OnGameOver resets them, and swaps build color combos
 * that a swap without that color resets.
 */
using ValviNia.Achievements;
using ValviNia.Data;
using ValviNia.Game.Boosters;
using ValviNia.Game.Combinations;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Signals;
using ValviNia.GPGS;
using ValviNia.Signals;
using DG.Tweening;
using Mitaro.Obscuring;
using System;
using Zenject;

namespace ValviNia.Game
{
    public class AchievementsWatcher : IInitializable, IDisposable
    {
        private readonly ViewsStable _viewsStable;
        private readonly CryptedDataHolder<MiscData> _miscData;
        private readonly CombinationsFound _combinationsFound;
        private readonly SwapComplete _swapComplete;
        private readonly ItemChanged _itemChanged;
        private readonly BoosterUsed _boosterUsed;
        private readonly GameOver _gameOver;

        /// <summary>
        /// Combinations found since the field last became stable; OnFieldStable sets it back to
        /// zero.
        /// </summary>
        private int _autoCombos = 0;
        /// <summary>
        /// Item changes not yet reported to CandyHunter and CandyMillionaire.
        /// </summary>
        private int _cachedDamagedItems = 0;
        /// <summary>
        /// Non-simple tiles changed since the last win; a value of zero at a win unlocks
        /// ChallengesLover.
        /// </summary>
        private int _supersUsed = 0;
        /// <summary>
        /// Set once any swap produces a vertical combination; if it is still false at a win,
        /// SlideToUnlock unlocks.
        /// </summary>
        private bool _verticalUsed;
        /// <summary>
        /// Looping timer that Initialize starts and Dispose kills.
        /// </summary>
        private Sequence _sequence;

        public AchievementsWatcher(CryptedDataHolder<MiscData> miscData, GameOver gameOver, ItemChanged itemChanged, SwapComplete swapComplete,
            CombinationsFound combinationsFound, BoosterUsed boosterUsed, ViewsStable viewsStable)
        {
            _miscData = miscData;
            _gameOver = gameOver;
            _itemChanged = itemChanged;
            _swapComplete = swapComplete;
            _combinationsFound = combinationsFound;
            _boosterUsed = boosterUsed;
            _viewsStable = viewsStable;
        }

        public void Initialize()
        {
            // Every 60 seconds, adds one to both time kinds; SetLoops(-1) repeats this without end
            // until the sequence is killed. Dispose resets both kinds, so they only count time
            // within this watcher's lifetime.
            _sequence = DOTween.Sequence()
                .AppendInterval(60f)
                .AppendCallback(() =>
                {
                    AchievementsManager.Increment(Achievement.Kind.WhoDoensntLikeCandies, 1);
                    AchievementsManager.Increment(Achievement.Kind.TimeFlies, 1);
                })
                .SetLoops(-1);
            _viewsStable.Listen(OnFieldStable);
            _combinationsFound.Listen(OnCombinationsFound);
            _swapComplete.Listen(OnSwapComplete);
            _itemChanged.Listen(OnItemChanged);
            _boosterUsed.Listen(OnBoosterUsed);
            _gameOver.Listen(OnGameOver);
            AchievementsManager.AchievementUnlocked += OnNewAchievement;
            Leaderboards.BecameLeader += OnBecomeLeader;
        }
        
        public void Dispose()
        {
            _viewsStable.Unlisten(OnFieldStable);
            _combinationsFound.Unlisten(OnCombinationsFound);
            _swapComplete.Unlisten(OnSwapComplete);
            _itemChanged.Unlisten(OnItemChanged);
            _boosterUsed.Unlisten(OnBoosterUsed);
            _gameOver.Unlisten(OnGameOver);
            AchievementsManager.AchievementUnlocked -= OnNewAchievement;
            Leaderboards.BecameLeader -= OnBecomeLeader;
            // Timer and color-combo kinds are counted within one lifetime of this watcher, so
            // teardown clears them.
            AchievementsManager.Reset(Achievement.Kind.WhoDoensntLikeCandies);
            AchievementsManager.Reset(Achievement.Kind.TimeFlies);
            AchievementsManager.Reset(Achievement.Kind.RedCombo);
            AchievementsManager.Reset(Achievement.Kind.YellowCombo);
            AchievementsManager.Reset(Achievement.Kind.BlueCombo);
            AchievementsManager.Reset(Achievement.Kind.GreenCombo);
            AchievementsManager.Reset(Achievement.Kind.PurpleCombo);
            AchievementsManager.Reset(Achievement.Kind.OrangeCombo);
            // Hits still waiting for a full batch are reported too.
            AchievementsManager.Increment(Achievement.Kind.CandyHunter, _cachedDamagedItems);
            AchievementsManager.Increment(Achievement.Kind.CandyMillionaire, _cachedDamagedItems);
            // Without this Kill, the 60-second callback would keep incrementing after the watcher
            // is torn down.
            _sequence.Kill();
        }
        
        public void ReportLevelWin()
        {
            // BadLuck counts game overs without a win in between, so a win resets it unless it has
            // already unlocked.
            if (!AchievementsManager.IsUnlocked(Achievement.Kind.BadLuck))
                AchievementsManager.Reset(Achievement.Kind.BadLuck);
            
            // Counted in memory here; ReportLevelStart reads it to decide whether to unlock
            // Welcome.
            _miscData.Data.LevelsWon++;
            
            if (_verticalUsed == false)
                AchievementsManager.Unlock(Achievement.Kind.SlideToUnlock);
            
            // These five kinds grow by one per win and are reset in OnGameOver, so they count wins
            // without a loss in between.
            AchievementsManager.Increment(Achievement.Kind.CandyWorldNewbie, 1);
            AchievementsManager.Increment(Achievement.Kind.SweetTooth, 1);
            AchievementsManager.Increment(Achievement.Kind.CandyPro, 1);
            AchievementsManager.Increment(Achievement.Kind.CandiesKnowNoLimits, 1);
            AchievementsManager.Increment(Achievement.Kind.ValviNiaHero, 1);
            
            if (_supersUsed == 0)
                AchievementsManager.Unlock(Achievement.Kind.ChallengesLover);

            // The per-level flags are cleared after the checks above, so the next level starts
            // from zero.
            _supersUsed = 0;
            _verticalUsed = false;
        }

        public void ReportLevelStart() {            
            // Welcome unlocks when a level starts after at least one recorded win. For example,
            // LevelsWon 0 on the first start does nothing, and LevelsWon 1 on a later start
            // unlocks it.
            if (_miscData.Data.LevelsWon >= 1)
                AchievementsManager.Unlock(Achievement.Kind.Welcome);
        }

        private void OnGameOver()
        {
            // Adds one loss to the current run of losses; ReportLevelWin resets that run.
            if (!AchievementsManager.IsUnlocked(Achievement.Kind.BadLuck))
                AchievementsManager.Increment(Achievement.Kind.BadLuck, 1);

            // A loss clears several things: the streaks that wins build (CandyPro, SweetTooth and
            // the rest), the score that item changes build (NotBad, WellDone, GoodShow) and
            // booster use (ItsWorthIt).
            AchievementsManager.Reset(Achievement.Kind.NotBad);
            AchievementsManager.Reset(Achievement.Kind.WellDone);
            AchievementsManager.Reset(Achievement.Kind.CandyPro);
            AchievementsManager.Reset(Achievement.Kind.GoodShow);
            AchievementsManager.Reset(Achievement.Kind.SweetTooth);
            AchievementsManager.Reset(Achievement.Kind.ItsWorthIt);
            AchievementsManager.Reset(Achievement.Kind.ValviNiaHero);
            AchievementsManager.Reset(Achievement.Kind.CandyWorldNewbie);
            AchievementsManager.Reset(Achievement.Kind.CandiesKnowNoLimits);
        }

        private void OnBoosterUsed(IBooster booster)
        {
            // Counted before the switch, so an unknown booster type still adds to ItsWorthIt
            // before the exception is thrown.
            AchievementsManager.Increment(Achievement.Kind.ItsWorthIt, 1);

            switch (booster.Type) {
                case BoosterType.Turner:
                    AchievementsManager.Increment(Achievement.Kind.FlipIt, 1);
                    break;
                case BoosterType.Pin:
                    AchievementsManager.Increment(Achievement.Kind.RollItOut, 1);
                    break;
                case BoosterType.Blender:
                    AchievementsManager.Increment(Achievement.Kind.MixIt, 1);
                    break;
                default:
                    // Only the three listed types are accepted; any other BoosterType throws.
                    throw new ArgumentOutOfRangeException("booster", booster, null);
            }
        }

        private void OnItemChanged(Item item)
        {
            // Each change adds the item's cost plus the global multiplier. For example, Cost 10
            // with Multiplier 2 adds 12 to each of the three kinds.
            AchievementsManager.Increment(Achievement.Kind.NotBad, item.Cost + GameParameters.Multiplier);
            AchievementsManager.Increment(Achievement.Kind.WellDone, item.Cost + GameParameters.Multiplier);
            AchievementsManager.Increment(Achievement.Kind.GoodShow, item.Cost + GameParameters.Multiplier);

            // Reports in batches of 10; up to 9 hits can be pending until Dispose reports them.
            if (++_cachedDamagedItems >= 10)
            {
                AchievementsManager.Increment(Achievement.Kind.CandyHunter, _cachedDamagedItems);
                AchievementsManager.Increment(Achievement.Kind.CandyMillionaire, _cachedDamagedItems);
                _cachedDamagedItems = 0;
            }

            // Only tiles carry a super type and a color; other items stop after the score and hit
            // counts.
            Tile tile = item as Tile;

            if (tile == null) return;

            CountSuperType(tile.SuperType);

            CountColor(tile.Color);
        }

        /// <summary>
        /// A stable field ends a cascade, so the chain kinds and the per-cascade combination count
        /// all start over.
        /// </summary>
        private void OnFieldStable() {
            AchievementsManager.Reset(Achievement.Kind.SuperCombo);
            AchievementsManager.Reset(Achievement.Kind.UltraCombo);
            _autoCombos = 0;
        }

        private void OnSwapComplete(CombinationsContainer container)
        {
            // Once set, the flag stays true for the rest of the level; it is cleared in
            // ReportLevelWin.
            if (container.VerticalPresents)
                _verticalUsed = true;

            var colors = container.Colors;

            // Each color combo counts swaps in a row that include that color: a swap with any
            // match of it adds one, and a swap with none resets it. For example, red in three
            // swaps in a row gives 3, and the next swap without red clears it.
            if (colors[ItemColor.Red] == 0)
                AchievementsManager.Reset(Achievement.Kind.RedCombo);
            else
                AchievementsManager.Increment(Achievement.Kind.RedCombo, 1);

            if (colors[ItemColor.Blue] == 0)
                AchievementsManager.Reset(Achievement.Kind.BlueCombo);
            else
                AchievementsManager.Increment(Achievement.Kind.BlueCombo, 1);

            if (colors[ItemColor.Green] == 0)
                AchievementsManager.Reset(Achievement.Kind.GreenCombo);
            else
                AchievementsManager.Increment(Achievement.Kind.GreenCombo, 1);

            if (colors[ItemColor.Orange] == 0)
                AchievementsManager.Reset(Achievement.Kind.OrangeCombo);
            else
                AchievementsManager.Increment(Achievement.Kind.OrangeCombo, 1);

            if (colors[ItemColor.Purple] == 0)
                AchievementsManager.Reset(Achievement.Kind.PurpleCombo);
            else
                AchievementsManager.Increment(Achievement.Kind.PurpleCombo, 1);

            if (colors[ItemColor.Yellow] == 0)
                AchievementsManager.Reset(Achievement.Kind.YellowCombo);
            else
                AchievementsManager.Increment(Achievement.Kind.YellowCombo, 1);
        }

        private void OnCombinationsFound(CombinationsContainer container)
        {
            // The first combination after the field becomes stable is skipped, and each one after
            // it counts. For example, three combinations before the field settles add 2 to
            // SuperCombo and 2 to UltraCombo.
            if (++_autoCombos <= 1) return;

            AchievementsManager.Increment(Achievement.Kind.SuperCombo, 1);
            AchievementsManager.Increment(Achievement.Kind.UltraCombo, 1);
            // Match3Expert grows by the number of combinations in the container, not by one.
            AchievementsManager.Increment(Achievement.Kind.Match3Expert, container.Count);
        }
        
        private void CountColor(ItemColor color)
        {
            switch (color)
            {
                // None is accepted and counts nothing; a value outside the listed colors throws.
                case ItemColor.None:
                    break;
                case ItemColor.Red:
                    AchievementsManager.Increment(Achievement.Kind.RosesAreRed, 1);
                    break;
                case ItemColor.Blue:
                    AchievementsManager.Increment(Achievement.Kind.UnderTheSea, 1);
                    break;
                case ItemColor.Green:
                    AchievementsManager.Increment(Achievement.Kind.StPatricksDay, 1);
                    break;
                case ItemColor.Orange:
                    AchievementsManager.Increment(Achievement.Kind.OrangeSky, 1);
                    break;
                case ItemColor.Yellow:
                    AchievementsManager.Increment(Achievement.Kind.YellowCandyRoad, 1);
                    break;
                case ItemColor.Purple:
                    AchievementsManager.Increment(Achievement.Kind.PurpleMagic, 1);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("color", color, null);
            }
        }

        private void CountSuperType(SuperType superType)
        {
            // Any tile that is not Simple counts as a super used this level, including a type that
            // then falls to the throwing default.
            if (superType != SuperType.Simple)
                _supersUsed++;
            
            switch (superType)
            {
                case SuperType.Simple:
                    break;
                // Horizontal and vertical long tiles both count toward WrapIt.
                case SuperType.HLong:
                case SuperType.VLong:
                    AchievementsManager.Increment(Achievement.Kind.WrapIt, 1);
                    break;
                case SuperType.SuperLong:
                    AchievementsManager.Increment(Achievement.Kind.SuperCandies, 1);
                    break;
                case SuperType.Cross:
                    AchievementsManager.Increment(Achievement.Kind.Candylicious, 1);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("superType", superType, null);
            }
        }

        /// <summary>
        /// The string passed by the event is ignored; every BecameLeader event unlocks Champion.
        /// </summary>
        private void OnBecomeLeader(string _)
        {
            AchievementsManager.Unlock(Achievement.Kind.Champion);
        }
        
        private void OnNewAchievement(Achievement.Kind type)
        {
            // Rainbow counts how many of the six single-color kinds have unlocked. Rainbow itself
            // is not in the list, so an unlock it causes does not feed back into this handler.
            if (type == Achievement.Kind.RosesAreRed ||
                type == Achievement.Kind.UnderTheSea ||
                type == Achievement.Kind.StPatricksDay ||
                type == Achievement.Kind.OrangeSky ||
                type == Achievement.Kind.PurpleMagic ||
                type == Achievement.Kind.YellowCandyRoad)
                AchievementsManager.Increment(Achievement.Kind.Rainbow, 1);
        }
    }
}
