using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ValviNia.Achievements;
using ValviNia.Analytics.Tracker;
using ValviNia.Game;
using ValviNia.Game.Combinations;
using ValviNia.Game.Counters;
using ValviNia.Game.Destructions;
using ValviNia.Game.Field;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Signals;
using ValviNia.Rooms;
using ValviNia.SoundFX;
using Xunit;
using Zenject;

namespace Match3.Tests
{
    // A level as the player plays it: menu, PlayButton, room "Game"; a new player gets the
    // tutorial's fixed SEED board.
    public class BoardTests
    {
        static DiContainer Container => Game.Level;
        static Field Field => Container.Resolve<Field>();

        static void Play(string button)
        {
            Game.Start();
            // Sent events stay in the tracker's storage: nothing answers at this address.
            var configuration = EventTracker.Instance.Configuration;
            configuration.SingleUrl = configuration.PacketUrl = "http://localhost:1/";
            Host.Tap(button);
            Host.Wait(3);
        }

        // The path of the view of the tile at (i, j): Items/TileView(Clone)[k].
        static string Tile(int i, int j)
        {
            var view = Container.Resolve<Field.View>()[Field[i, j].Item].transform;
            return "Items/" + view.name + "[" + view.parent.Cast<Transform>().Where(t => t.name == view.name).ToList().IndexOf(view) + "]";
        }

        static ItemColor Color(int i, int j) => ((IColorable)Field[i, j].Item).Color;


        static bool Sent(string id) => Enumerable.Range(0, CachedPlayerPrefs.GetInt("lastEventIndex") + 1)
            .Any(i => CachedPlayerPrefs.GetString("event_" + i).Contains("\"event_id\":\"" + id + "\""));

        // The base has no run and no scoring swap; a map changes colours only (as the tile cheats do).
        static readonly string[] Base = { "RBGPOYR", "GPOYRBG", "OYRBGPO", "RBGPOYR", "GPOYRBG", "OYRBGPO", "RBGPOYR", "GPOYRBG" };

        // The tutorial's SEED, set just before the tap that swaps, in both generators the board
        // draws from: Unity's colours the tiles that fall in, the game's own shuffles a board left
        // with no move. The cascade then runs the same way each run.
        static void Seed()
        {
            UnityEngine.Random.InitState(352927578);
            ValviNia.Random.InitState(352927578);
        }

        static void Paint(params (int i, int j, char c)[] changes)
        {
            for (var j = 0; j < 8; j++)
                for (var i = 0; i < 7; i++)
                    Set(i, j, (ItemColor)"RBGPOY".IndexOf(Base[j][i]));
            foreach (var (i, j, c) in changes) Set(i, j, (ItemColor)"RBGPOY".IndexOf(c));
        }

        static void Set(int i, int j, ItemColor color)
        {
            var item = Field[i, j].Item;
            ((IColorable)item).SetColor(color);
            ((IColorable)Container.Resolve<Field.View>()[item]).SetColor(color);
            Special(i, j, SuperType.Simple);
        }

        static void Special(int i, int j, SuperType type)
        {
            var item = Field[i, j].Item;
            ((ISuperable)item).SetSuperType(type);
            ((ISuperable)Container.Resolve<Field.View>()[item]).SetSuperType(type);
        }

        static void Swap(int i1, int j1, int i2, int j2)
        {
            Host.Tap(Tile(i1, j1));
            Seed();
            Host.Tap(Tile(i2, j2));
            Host.Wait(3);
        }

        // What the game prints (audio lines) while the action runs.
        // Runs frames until done, for at most that many seconds.
        static bool Until(System.Func<bool> done, float seconds = 20)
        {
            for (var t = 0f; t < seconds && !done(); t += 1f / 30) Host.Frame();
            return done();
        }

        static SuperType Super(int i, int j) => ((ISuperable)Field[i, j].Item).SuperType;
        static bool Plate(int i, int j) => Field[i, j].Bottom != null;

        [Fact]
        public void EachModeStartsOnAFullBoardWithNoReadyMatch()
        {
            foreach (var (button, counter) in new[] { ("PlayClassic", "35"), ("PlayTimeTrial", "01:00") })
            {
                Play(button);

                Assert.Equal("Game", RoomManager.Current);
                Assert.All(Field.GetAllCells(), cell => Assert.True(cell.Item != null && cell.Bottom != null));
                Assert.Equal(56, Host.Screen("Items").Split('\n').Count(l => l.Contains("TileView(Clone)[")));
                Assert.False(Field.HasCombinations());
                Assert.Equal(counter, Game.Text("MovesTime/Amount"));
                Assert.True(Sent("2.1") && Sent("2.2"));
            }
        }

        [Fact]
        public void ScoringSwapCostsAMoveAndAFailedOneSwapsBack()
        {
            Play("PlayClassic");
            Assert.Equal(ItemColor.Purple, Color(0, 0));

            // (0,0) and (1,0) make no run: they swap back, no move is spent.
            Host.Drag(Tile(0, 0), Tile(1, 0));
            Host.Wait(2);
            Assert.Equal(ItemColor.Purple, Color(0, 0));
            Assert.Equal("35", Game.Text("MovesTime/Amount"));

            var move = Container.Resolve<MovesFinder>().Find();
            Host.Tap(Tile(move[0].I, move[0].J));
            Seed();
            Host.Tap(Tile(move[1].I, move[1].J));
            Host.Wait(0.4f);
            Assert.Contains("ScoresText", Host.Screen("GameField"));
            Host.Wait(3);

            Assert.Equal("34", Game.Text("MovesTime/Amount"));
            Assert.Equal("60", Game.Text("Scores/AmountText"));
            Assert.All(Field.GetAllCells(), cell => Assert.NotNull(cell.Item));
            Assert.False(Field.HasCombinations());
        }

        [Fact]
        public void AFourRunLeavesALinePieceThatClearsItsRow()
        {
            Play("PlayClassic");
            Paint((0, 7, 'B'), (1, 7, 'B'), (3, 7, 'B'), (2, 6, 'B'));

            Swap(2, 6, 2, 7);
            Assert.Equal(SuperType.HLong, Super(2, 7));
            Assert.False(Plate(0, 7) || Plate(1, 7) || Plate(3, 7));
            Assert.True(Plate(4, 7));

            // A run through the line piece sets it off.
            Paint((2, 7, 'B'), (2, 5, 'B'), (3, 6, 'B'));
            Special(2, 7, SuperType.HLong);
            Swap(3, 6, 2, 6);
            Assert.All(Enumerable.Range(0, 7), i => Assert.False(Plate(i, 7)));
        }

        static int Cleared(System.Collections.Generic.IEnumerable<DestroyGroup> groups) =>
            groups.Sum(g => g.Nodes.Sum(n => (n.Cell != null ? 1 : 0) + (n.Group != null ? Cleared(new[] { n.Group }) : 0)));

        [Fact]
        public void RunsMakeSpecialsAndSwappedSpecialsClearAsTheRulesSay()
        {
            Play("PlayClassic");
            var combinator = Container.Resolve<Combinator>();
            var maker = Container.Resolve<GroupMaker>();

            foreach (var (run, type) in new[]
            {
                (new[] { (0, 7, 'B'), (1, 7, 'B'), (2, 7, 'B'), (3, 7, 'B') }, SuperType.HLong),
                (new[] { (0, 0, 'Y'), (0, 1, 'Y'), (0, 2, 'Y'), (0, 3, 'Y') }, SuperType.VLong),
                (new[] { (1, 4, 'B'), (2, 4, 'B'), (3, 4, 'B'), (3, 6, 'B') }, SuperType.Cross),
                (new[] { (0, 0, 'B'), (1, 0, 'B'), (2, 0, 'B'), (3, 0, 'B'), (4, 0, 'B') }, SuperType.SuperLong),
            })
            {
                Paint(run);
                Assert.Equal(type, maker.DivideIntoGroups(combinator.FindSimpleCombinations()).Single().TargetSuperType);
            }

            // Two crosses apart take their own five cells each; two rows on one column are one
            // cross that clears all seven cells but its centre.
            Paint((0, 0, 'B'), (2, 0, 'B'), (0, 1, 'B'), (0, 2, 'B'), (4, 5, 'Y'), (5, 5, 'Y'), (6, 5, 'Y'), (6, 6, 'Y'), (6, 7, 'Y'));
            Assert.Equal(new[] { 4, 4 }, combinator.FindSimpleCombinations().Combinations[CombinationType.Cross].Select(c => c.Cells.Count));
            Paint((0, 0, 'Y'), (1, 0, 'Y'), (2, 0, 'Y'), (1, 1, 'Y'), (1, 2, 'Y'), (0, 2, 'Y'), (2, 2, 'Y'));
            var cross = maker.DivideIntoGroups(combinator.FindSimpleCombinations()).Single();
            Assert.Equal((SuperType.Cross, 6), (cross.TargetSuperType, Cleared(new[] { cross })));

            // (3,3) and its neighbour (4,3), an orange tile; the base has ten orange tiles.
            foreach (var (first, second, cleared) in new[]
            {
                (SuperType.SuperLong, SuperType.Simple, 1 + 10),
                (SuperType.SuperLong, SuperType.SuperLong, 56),
                (SuperType.SuperLong, SuperType.VLong, 1 + 4 * 8),
                (SuperType.Cross, SuperType.Cross, 4 * 3),
                (SuperType.Cross, SuperType.HLong, 3 * 7),
                (SuperType.HLong, SuperType.HLong, 7 + 8 - 1),
            })
            {
                Paint();
                Special(3, 3, first);
                Special(4, 3, second);
                var container = combinator.FindCombinationsAfterSwap(Field[3, 3].Item, Field[4, 3].Item);
                Assert.Equal(cleared, Cleared(maker.DivideIntoGroups(container)));
            }
        }

        [Fact]
        public void AnIdleBoardHintsAndBlinksAndABoardWithNoMoveShuffles()
        {
            Play("PlayClassic");
            var hint = Container.Resolve<MovesFinder>().Find();
            var views = Container.Resolve<Field.View>();
            var hinted = views[Field[hint[0].I, hint[0].J].Item].transform;
            var rest = hinted.localPosition;
            Host.Wait(2);
            Assert.Equal(rest, hinted.localPosition);
            Host.Wait(2.5f);
            Assert.NotEqual(rest, hinted.localPosition);
            // A blink restarts one tile's animation.
            Assert.Contains(Field.GetAllItems(), item => views[item].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime < 3);

            // A run at the top of the move-less base: when the new tiles leave no move, the board
            // shuffles (column 0, which the run does not reach, changes).
            var shuffled = false;
            for (var c = 6; c > 1 && !shuffled; c--)
                foreach (var x in "RBGPOY".Where(x => x != Base[0][c] && !shuffled))
                {
                    Paint((c, 1, x), (c, 2, x), (c - 1, 0, x));
                    if (Field.HasCombinations()) continue;
                    Swap(c - 1, 0, c, 0);
                    shuffled = Enumerable.Range(0, 8).Any(j => Color(0, j) != (ItemColor)"RBGPOY".IndexOf(Base[j][0]));
                    Assert.NotNull(Container.Resolve<MovesFinder>().Find());
                }
            Assert.True(shuffled);
        }

        [Fact]
        public void ClearingEveryPlateBringsANewBoardAndARisingMultiplier()
        {
            Play("PlayClassic");
            var move = Container.Resolve<MovesFinder>().Find();
            Swap(move[0].I, move[0].J, move[1].I, move[1].J);
            Assert.Equal("34", Game.Text("MovesTime/Amount"));

            // Two super pieces swapped clear all 56 plates.
            Paint();
            Special(0, 0, SuperType.SuperLong);
            Special(1, 0, SuperType.SuperLong);
            Swap(0, 0, 1, 0);
            Assert.True(Until(() => Field.GetAllCells().All(cell => cell.Item != null && cell.Bottom != null)));
            Assert.Equal(1, GameParameters.Multiplier);
            Assert.Equal("34", Game.Text("MovesTime/Amount"));

            // Specials left on the board go off before the next board (the cheats' win button).
            Paint();
            Special(3, 3, SuperType.VLong);
            Assert.Contains("audio: VerticalExplode", Game.Printed(() =>
            {
                Container.Resolve<IWinDetector>().Win();
                Until(() => GameParameters.Multiplier == 2 && Field.GetAllCells().All(cell => cell.Bottom != null));
            }));
            Assert.Equal(2, GameParameters.Multiplier);
            Assert.Equal("33", Game.Text("MovesTime/Amount"));

            // TimeTrial: 2 s for each plate and 5 s for the new board.
            Play("PlayTimeTrial");
            var clock = Container.Resolve<TimeCounter>();
            Paint();
            Special(0, 0, SuperType.SuperLong);
            Special(1, 0, SuperType.SuperLong);
            Swap(0, 0, 1, 0);
            Assert.True(Until(() => Field.GetAllCells().All(cell => cell.Bottom != null)));
            Assert.Equal(1, GameParameters.Multiplier);
            Assert.Equal(60 + 56 * 2 + 5 - clock.TotalTime, clock.Amount);
        }

        [Fact]
        public void ACascadeOfFourWavesShowsPraise()
        {
            Play("PlayClassic");
            // The swap makes a run in row 3; each run's falls line up the next one: column 1,
            // a cross in row 5 and column 1, then column 2.
            var board = new[] { (0, 3, 'Y'), (1, 3, 'Y'), (2, 2, 'Y'), (2, 3, 'O'), (1, 4, 'R'), (1, 5, 'R'), (1, 2, 'R'),
                (1, 1, 'B'), (2, 5, 'B'), (3, 5, 'B'), (2, 4, 'P'), (2, 6, 'P'), (2, 7, 'P') };
            Paint(board);
            var waves = 0;
            Container.Resolve<CombinationsFound>().Listen(container => waves++);

            Host.Tap(Tile(2, 2));
            Seed();
            Host.Tap(Tile(2, 3));

            Assert.True(Until(() => waves >= 4, 5), "waves: " + waves);
            Assert.True(Until(() => Host.Screen("Approval").Contains("\"Good!\""), 5));

            // The same cascade again: the pooled text the first praise faded out shows its outline.
            Host.Wait(3);
            Paint(board);
            Host.Tap(Tile(2, 2));
            Seed();
            Host.Tap(Tile(2, 3));
            Assert.True(Until(() => Host.Screen("Approval").Contains("\"Good!\""), 5));
            Host.Wait(0.6f);
            Assert.Equal(255, Host.Find("Approval").GetComponentsInChildren<TMPro.TextMeshProUGUI>().Single().outlineColor.a);
        }

        [Fact]
        public void ClearedCandiesCountForTheAchievementOfTheirColour()
        {
            Play("PlayClassic");
            var cleared = new Dictionary<ItemColor, int>();
            Container.Resolve<ItemChanged>().Listen(item => { if (item is Tile tile) cleared[tile.Color] = cleared.GetValueOrDefault(tile.Color) + 1; });
            Paint((0, 7, 'G'), (1, 7, 'G'), (2, 6, 'G'));
            Swap(2, 6, 2, 7);

            Assert.True(cleared[ItemColor.Green] >= 3);
            foreach (var (color, kind) in new[] { (ItemColor.Green, Achievement.Kind.StPatricksDay), (ItemColor.Orange, Achievement.Kind.OrangeSky), (ItemColor.Yellow, Achievement.Kind.YellowCandyRoad) })
                Assert.Equal(cleared.GetValueOrDefault(color), ((IncrementalAchievement)AchievementsManager.GetAchievement(kind)).Current);
        }

        [Fact]
        public void PlaySoundsPrintAsAudioLines()
        {
            Play("PlayClassic");
            var printed = Game.Printed(() =>
            {
                Paint((0, 7, 'B'), (1, 7, 'B'), (2, 6, 'B'));
                Host.Drag(Tile(0, 0), Tile(1, 0));
                Host.Wait(2);
                Swap(2, 6, 2, 7);
                Paint((0, 7, 'B'), (1, 7, 'B'), (3, 7, 'B'), (2, 6, 'B'));
                Swap(2, 6, 2, 7);
                Paint((2, 7, 'B'), (2, 5, 'B'), (3, 6, 'B'));
                Special(2, 7, SuperType.HLong);
                Swap(3, 6, 2, 6);
            });

            foreach (var sound in new[] { "ItemClick", "SwapFail", "SwapSuccess", "MoveToCenter4", "Match1", "HorizontalExplode", "ItemFall" })
                Assert.Contains("audio: " + sound + "\n", printed.Replace("\r", ""));
        }
    }
}
