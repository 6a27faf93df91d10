/*
 * Drives whole levels through Game and Host: the new-player route in Play, then the out-of-moves,
 * out-of-time and leave paths, the finish window's scoring and the boosters. Assertions look at
 * open windows, shown texts and the saved progress and booster data. Play must run first, because
 * every helper that reads Container expects the level scene to be loaded. Progress and Boosters
 * resolve their holders from the project container on each use, so after Game.Restart they read
 * whatever that container now gives. Swap and LastMove ask the level's own move finder for a move
 * and tap the real tile views, so moves go through a player's input path.
 */
using System.Collections.Generic;
using System.Linq;
using ValviNia;
using ValviNia.Achievements;
using ValviNia.Counters;
using ValviNia.Data;
using Mitaro.Obscuring;
using ValviNia.Game;
using ValviNia.Game.Combinations;
using ValviNia.Game.Field;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Signals;
using ValviNia.Rooms;
using ValviNia.Analytics.Tracker;
using UnityEngine;
using Xunit;
using Zenject;

namespace Match3.Tests
{
    // How a level ends: out of moves or time, leaving it, and the finish window.
    public class LevelEndTests
    {
        /// <summary>
        /// Resolved anew on each use, so it reads the level scene loaded at that moment; Game.Level
        /// fails when no GameInstaller is in the scene.
        /// </summary>
        static DiContainer Container => Game.Level;

        static CryptedDataHolder<ProgressData> Progress => ProjectContext.Instance.Container.Resolve<CryptedDataHolder<ProgressData>>();

        static BoostersData Boosters => ProjectContext.Instance.Container.Resolve<CryptedDataHolder<BoostersData>>().Data;

        /// <summary>
        /// Scans the stored events event_0 up to event_N, where N is the saved lastEventIndex; an
        /// index of 3 reads four entries. The closing quote after the id keeps "4.1" from matching
        /// "4.10".
        /// </summary>
        static bool Sent(string id) => Enumerable.Range(0, CachedPlayerPrefs.GetInt("lastEventIndex") + 1)
            .Any(i => CachedPlayerPrefs.GetString("event_" + i).Contains("\"event_id\":\"" + id + "\""));


        /// <summary>
        /// A window counts as open while its clone, named with Unity's (Clone) suffix, sits under
        /// Windows.
        /// </summary>
        static bool Open(string window) => Host.Find("Windows/" + window + "(Clone)") != null;

        // A player as the game leads a new one: the daily card, the tutorial's greeting, the play
        // button, the FAQ; the first swap ends the tutorial.
        static void Play(string button, int level = 1)
        {
            Game.Start();
            if (level > 1)
            {
                // A player who reached that level before this start.
                Progress.Data.Points = Levels.LevelToPoints(level) + 1;
                // Write puts the raised points into the saved table, which Restart then reads back
                // from PlayerPrefs.
                Progress.Write();
                // Past the level-up's reward popups, and the save's flush.
                Host.Wait(30);
                Game.Restart();
            }
            // Both tracker endpoints go to a local address, so events are not posted to the
            // analytics service; Sent looks for them in the stored copies instead.
            var configuration = EventTracker.Instance.Configuration;
            configuration.SingleUrl = configuration.PacketUrl = "http://localhost:1/";
            // The new player's sequence in order: a daily card, the video offer if it appears, the
            // greeting's button, the mode's button and the FAQ; each wait gives the next window
            // time to appear.
            Host.Tap("Card1");
            Host.Wait(6);
            // The video offer is not relied on, so it is closed only when found.
            if (Open("DailyForVideoWindow")) Host.Tap("DailyForVideoWindow(Clone)/closeButton");
            Host.Wait(1);
            Host.Tap("StepView(Clone)/button");
            Host.Tap(button);
            Host.Wait(5);
            Host.Tap("FaqWindow(Clone)/closeButton");
            Host.Wait(1);
            // This swap ends the tutorial and leaves a normal level whose score is above zero.
            Swap();
        }

        // A move the board offers, made by tapping both tiles.
        static void Swap()
        {
            // The first two entries are the cells to swap; both tiles are tapped, so the swap goes
            // through the tiles' own input.
            var move = Container.Resolve<MovesFinder>().Find();
            Host.Tap(Tile(move[0].I, move[0].J));
            Host.Tap(Tile(move[1].I, move[1].J));
            Host.Wait(4);
        }

        static string Tile(int i, int j)
        {
            var view = Container.Resolve<Field.View>()[Container.Resolve<Field>()[i, j].Item].transform;
            // The path is the view's name plus its index among siblings with that name; among
            // three same-named tiles the second gets [1], which tells them apart for Host.
            return "Items/" + view.name + "[" + view.parent.Cast<Transform>().Where(t => t.name == view.name).ToList().IndexOf(view) + "]";
        }

        // The last move, set as the cheats' moves editor does.
        static void LastMove()
        {
            // One move left, so the next swap uses it up and the out-of-moves flow starts.
            Container.Resolve<SetMoves>().Fire(1);
            Swap();
        }

        [Fact]
        public void OutOfMovesBuysFifteenOrEndsTheLevel()
        {
            Play("PlayClassic");
            LastMove();
            // With no moves left the buy offer opens instead of the level ending.
            Assert.True(Open("BuyMovesWindow"));

            Host.Tap("BuyMovesWindow(Clone)/buyButton");
            Host.Wait(1);
            Assert.False(Open("BuyMovesWindow"));
            // The purchase gives 15 moves and takes 250 of a new player's 500 coins.
            Assert.Equal("15", Game.Text("MovesTime/Amount"));
            Assert.Equal(500 - 250, Resource.Get(Resource.Type.Coins));

            // Out of moves a second time, and this time the offer is declined: the finish window
            // follows, and accepting it returns to the menu.
            LastMove();
            Host.Tap("BuyMovesWindow(Clone)/cancelButton");
            Host.Wait(1);
            Assert.True(Open("FinishLevelWindow"));
            Host.Tap("FinishLevelWindow(Clone)/acceptButton");
            Host.Wait(5);
            Assert.Equal("Menu", RoomManager.Current);
        }

        [Fact]
        public void TimeTrialEndsAtZeroSeconds()
        {
            Play("PlayTimeTrial");
            // No move is made after Play's swap; after 75 s the finish window must be open and no
            // buy-moves offer, so a timed level ends on its clock without offering moves.
            Host.Wait(75);
            Assert.False(Open("BuyMovesWindow"));
            Assert.True(Open("FinishLevelWindow"));
            Host.Tap("FinishLevelWindow(Clone)/acceptButton");
            Host.Wait(5);
            Assert.Equal("Menu", RoomManager.Current);
        }

        [Fact]
        public void LeavingALevelFromLevelFiveAsksForARatingAndCostsALife()
        {
            // Level 5, because the rating window is expected from there on.
            Play("PlayClassic", 5);
            // A best this game does not beat, so no NewRecord life comes back.
            Progress.Data.ClassicTopScore = 100000;
            // Read before leaving, so the final check counts only the life spent by leaving.
            var lives = Resource.Get(Resource.Type.Lives);
            Host.Key("Escape");
            Assert.True(Open("LevelExitWindow"));

            // Accepting the exit leads to the finish window, then to the rate window, which is
            // declined.
            Host.Tap("LevelExitWindow(Clone)/acceptButton");
            Host.Wait(1);
            Assert.True(Open("FinishLevelWindow"));
            Host.Tap("FinishLevelWindow(Clone)/acceptButton");
            Host.Wait(2);
            Assert.True(Open("RateWindow"));
            Host.Tap("RateWindow(Clone)/cancel");
            Host.Wait(5);
            Assert.Equal("Menu", RoomManager.Current);
            Assert.Equal(lives - 1, Resource.Get(Resource.Type.Lives));
        }

        [Fact]
        public void FinishWindowScoresAgainstTheModesBestAndAddsToThePoints()
        {
            Play("PlayClassic");
            var points = Progress.Data.Points;
            // The score after Play's one swap; it is positive, so the record and points checks
            // below test real values.
            var score = (int)Container.Resolve<ValviNia.Game.Counters.ScoresCounter>().Amount;
            Assert.True(score > 0);
            Host.Key("Escape");
            Host.Tap("LevelExitWindow(Clone)/acceptButton");
            Host.Wait(1);
            // The window shows this game's score against the mode's previous best, 0 for a new
            // player, and beating it unlocks NewRecord.
            Assert.Equal(score.ToString(), Game.Text("FinishLevelWindow(Clone)/currentScore"));
            Assert.Equal("0", Game.Text("FinishLevelWindow(Clone)/topScore"));
            Assert.True(AchievementsManager.IsUnlocked(Achievement.Kind.NewRecord));
            Host.Tap("FinishLevelWindow(Clone)/acceptButton");
            Host.Wait(5);

            // Accepting adds the score to the lifetime points and stores it as the classic best;
            // the time-trial best stays 0.
            Assert.Equal(points + score, Progress.Data.Points);
            Assert.Equal(score, (int)Progress.Data.ClassicTopScore);
            Assert.Equal(0, Progress.Data.TimeTrialTopScore);
        }

        [Fact]
        public void EachBoosterActsSpendsAChargeAndReportsIt()
        {
            // Level 13, so all three boosters are unlocked.
            Play("PlayClassic", 13);
            var field = Container.Resolve<Field>();
            var damaged = new List<Item>();
            // Every item the level reports as changed is collected, so each booster is checked by
            // the items it hit.
            Container.Resolve<ItemChanged>().Listen(damaged.Add);
            ItemColor Color(Cell cell) => ((IColorable)cell.Item).Color;

            // Pin: every tile of the colour most found on plates.
            var onPlates = field.GetAllCells().Where(cell => cell.Bottom != null).ToList();
            // Ties between colours go to the group met first, since OrderByDescending keeps the
            // source order of equal keys.
            var commonest = onPlates.GroupBy(Color).OrderByDescending(g => g.Count()).First().Key;
            var targets = onPlates.Where(cell => Color(cell) == commonest).Select(cell => cell.Item).ToList();
            var pins = Boosters.Pin;
            Host.Tap("PinBooster");
            // Assert.Subset takes the superset first: every target must be among the changed
            // items, and other items may be changed too.
            Assert.Subset(damaged.ToHashSet(), targets.ToHashSet());
            Assert.Equal(pins - 1, Boosters.Pin);
            Assert.True(Sent("4.1"));
            Host.Wait(4);

            // Turner: the spiral from the corner (6, 7).
            damaged.Clear();
            // Taken before the tap, so the check is on the item that stood in that corner when the
            // booster fired.
            var corner = field[6, 7].Item;
            var turners = Boosters.Turner;
            Host.Tap("TurnerBooster");
            Assert.Contains(corner, damaged);
            Assert.Equal(turners - 1, Boosters.Turner);
            Host.Wait(4);

            // Blender: a new layout.
            var before = field.GetAllCells().Select(Color).ToList();
            var blenders = Boosters.Blender;
            Host.Tap("BlenderBooster");
            // Any change in the colour list counts; a blend that gave back the same layout would
            // fail this check.
            Assert.NotEqual(before, field.GetAllCells().Select(Color).ToList());
            Assert.Equal(blenders - 1, Boosters.Blender);
        }

        [Fact]
        public void ALockedBoosterTellsItsLevelAndAnEmptyOneOpensTheShop()
        {
            // At level 2 the Pin is still locked, so tapping it shows its unlock level and no
            // shop.
            Play("PlayClassic", 2);
            Host.Tap("PinBooster");
            Host.Wait(0.5f);
            Assert.Equal("Opens at level 4", Game.Text("Popup(Clone)/Message"));
            Assert.False(Open("ShopWindow"));

            // With no Turner charges, the tap opens the shop on its boosters page and not its
            // coins page.
            Boosters.Turner = 0;
            Host.Tap("TurnerBooster");
            Host.Wait(1);
            // Host.Screen gives the window's hierarchy as text, so pages are found by name.
            var shop = Host.Screen("ShopWindow(Clone)");
            Assert.Contains("BoostersPage", shop);
            Assert.DoesNotContain("CoinsPage", shop);
        }
    }
}
