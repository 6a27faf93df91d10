/*
 * Covers the menu's other features for a player past the tutorial: the wheel, achievements and
 * their service, game services and leaderboards, the rate window, language and music, the menu
 * character and ambient items and the back key, plus a full tutorial run for a new player. Menu
 * launches the game, writes the saved daily and tutorial data and only then waits through startup,
 * so the first screens already see that data. The level helpers read the level scene's container
 * for colours and tile paths, and ScoringSwap tries swaps on a copy of the board's colours without
 * touching the game. What the game prints, such as sounds and opened links, is caught through
 * Game.Printed.
 */
using System;
using System.IO;
using System.Linq;
using Mitaro.Obscuring;
using ValviNia;
using ValviNia.Achievements;
using ValviNia.Counters;
using ValviNia.Data;
using ValviNia.Game;
using ValviNia.Game.Field;
using ValviNia.Game.Items.Model;
using ValviNia.Rooms;
using ValviNia.Tutorials;
using ValviNia.UI.Wheel;
using ValviNia.UI.Windows;
using ValviNia.UI.Windows.Rate;
using UnityEngine;
using Xunit;
using Zenject;

namespace Match3.Tests
{
    public class MetaTests
    {
        /// <summary>
        /// Unlike MenuTests' version the constraint asks for no class; each call resolves the
        /// holder again from the project container.
        /// </summary>
        static CryptedDataHolder<T> Holder<T>() where T : ICryptedPrefsData, new() => ProjectContext.Instance.Container.Resolve<CryptedDataHolder<T>>();

        // A player past the tutorial who has had today's daily bonus, in the menu.
        static void Menu()
        {
            // Launch leaves the game on its first frame, so these writes land before the menu
            // reads the daily and tutorial data; the 15 s wait then runs startup with them.
            Game.Launch();
            // Last shown now, so today's daily window counts as already seen.
            Holder<DailyData>().Data.LastShowTime = DateTime.Now;
            Holder<DailyData>().Write();
            Holder<TutorialsData>().Data.StepsPassed.AddRange(new[] { typeof(FirstStep), typeof(SecondStep), typeof(ThirdStep), typeof(ForthStep), typeof(FifthStep) });
            Holder<TutorialsData>().Write();
            Host.Wait(15);
        }

        [Fact]
        public void WheelUnlocksRollsASpinForARewardAndAsksTheShopWithoutOne()
        {
            Menu();
            // The wheel is still locked for this player, so the tap leaves the room unchanged.
            Host.Tap("WheelButton");
            Host.Wait(3);
            Assert.Equal("Menu", RoomManager.Current);

            Holder<WheelData>().Data.Locked = false;
            Host.Wait(1);
            Host.Tap("WheelButton");
            Host.Wait(4);
            Assert.Equal("Wheel", RoomManager.Current);

            // One spin and no coins: the roll uses the spin, and a second roll has nothing to pay
            // with.
            Resource.SetModel(Resource.Type.Spin, 1);
            Resource.SetModel(Resource.Type.Coins, 0);
            // Sum of the resources the wheel can pay, so the difference after the roll is the
            // reward's size.
            var rewards = Resource.Get(Resource.Type.Lives) + Resource.Get(Resource.Type.Pin) + Resource.Get(Resource.Type.Turner) + Resource.Get(Resource.Type.Blender);
            // Error here means no roll reported; OnRoll overwrites it with the result.
            var reward = Wheel.Reward.Error;
            Wheel.OnRoll += r => reward = r;
            Host.Tap("RollButton");
            Host.Frame();
            Assert.Contains("anim=RouletteRoll", Host.Screen("WheelGranny"));
            // The roll loops on past its first second while the wheel spins.
            Host.Wait(1.5f);
            Assert.Contains("anim=RouletteRoll", Host.Screen("WheelGranny"));
            Host.Wait(1.6f);
            // The two empty sectors lose; any other reward wins.
            var won = reward != Wheel.Reward.Empty1 && reward != Wheel.Reward.Empty2;
            Assert.Contains(won ? "anim=RouletteWin" : "anim=RouletteLose", Host.Screen("WheelGranny"));
            Assert.Equal(0, Resource.Get(Resource.Type.Spin));
            var paid = Resource.Get(Resource.Type.Lives) + Resource.Get(Resource.Type.Pin) + Resource.Get(Resource.Type.Turner) + Resource.Get(Resource.Type.Blender) - rewards;
            // Rewards whose names end in X2 pay two, other wins one and losses nothing; an X2
            // reward raises the sum by 2.
            Assert.Equal(!won ? 0 : reward.ToString().EndsWith("X2") ? 2 : 1, paid);

            // No spin and no coins to buy one: the shop is asked, nothing rolls.
            reward = Wheel.Reward.Error;
            Host.Tap("RollButton");
            Host.Wait(1);
            // Still Error: OnRoll did not fire, so no roll happened.
            Assert.Equal(Wheel.Reward.Error, reward);
            Assert.Equal(0, Resource.Get(Resource.Type.Spin));
            Assert.Contains("ShopWindow", Host.Screen("Windows"));

            Host.Tap("ShopWindow(Clone)/closeButton");
            Host.Wait(2);
            // With the shop closed, the back key from the wheel returns to the menu.
            Host.Key("Escape");
            Host.Wait(5);
            Assert.Equal("Menu", RoomManager.Current);
        }

        [Fact]
        public void LevelsUnlockAnAchievementThatPaysReachesTheServiceAndIsListedWithProgress()
        {
            Menu();
            // Read before the level-up, to count the life the achievement pays.
            var lives = Resource.Get(Resource.Type.Lives);

            // Level 1 to 2 counts two levels: FirstSteps (2) unlocks, JustTheBeginning (5) is at 40%.
            Holder<ProgressData>().Data.Points = Levels.LevelToPoints(2) + 1;
            Host.Wait(6);
            // The popup shows the unlocked achievement's sprite, and that achievement pays one
            // life.
            Assert.Contains("icon [Image] sprite=FirstSteps", Host.Screen("AchievementPopup(Clone)"));
            Assert.Equal(lives + 1, Resource.Get(Resource.Type.Lives));
            // The service's unlocks are written to a gpgs-achievements file in this test's own
            // folder, so the id is looked for there.
            Assert.Contains("ACHIEVEMENT_ID_FIRST_STEPS", File.ReadAllText(Path.Combine(Game.Folder, "gpgs-achievements")));

            Host.Tap("AchievementsButton");
            Host.Wait(8);
            var list = Host.Screen("AchievementsWindow(Clone)");
            Assert.Contains("title [TextMeshProUGUI] \"First steps\"", list);
            Assert.Contains("progress [TextMeshProUGUI] \"40.00%\"", list);
            // One row per known achievement: rows are counted by their clone name in the dump.
            Assert.Equal(AchievementsManager.Achievements.Count, list.Split('\n').Count(l => l.Contains("AchievementItem(Clone)")));

            // Days in a row: a start the day after the last one counts a day, another start that
            // day keeps it.
            Holder<MiscData>().Data.LastEnter = DateTime.Now.AddDays(-1);
            Holder<MiscData>().Write();
            // LastEnter is set only once, so the second restart follows a start on the same day.
            foreach (var _ in new[] { 1, 2 })
            {
                Host.Wait(2.1f);
                Game.Restart();
                Assert.Equal(1, ((IncrementalAchievement)AchievementsManager.GetAchievement(Achievement.Kind.WeekInCandyWorld)).Current);
            }
        }

        [Fact]
        public void GameServicesSignInAndOpenTheirScreensAndTheLeaderboardShowsTheReportedScore()
        {
            Menu();
            Host.Tap("GameServicesButton");
            Host.Wait(2);
            Assert.Contains("\"You are signed in\"", Host.Screen("GameCenterWindow(Clone)"));
            // Both service screens only print here, so their opening is checked in the caught
            // output.
            var printed = Game.Printed(() =>
            {
                Host.Tap("GameCenterWindow(Clone)/achievementButton");
                Host.Tap("GameCenterWindow(Clone)/leaderboardsButton");
            });
            Assert.Contains("GPGS achievements unlocked", printed);
            Assert.Contains("GPGS leaderboard", printed);
            Host.Tap("GameCenterWindow(Clone)/closeButton");

            // A classic game left at once reports its score.
            Host.Tap("PlayClassic");
            Host.Wait(4);
            Host.Key("Escape");
            Host.Wait(2);
            Host.Tap("LevelExitWindow(Clone)/acceptButton");
            Host.Wait(3);
            Host.Tap("FinishLevelWindow(Clone)/closeButton");
            Host.Wait(5);
            // Leaving at once reports a score of 0: the scores file holds one tab-separated line,
            // the leaderboard id, local and 0.
            Assert.Equal("LEADERBOARD_ID_CLASSIC\tlocal\t0\n", File.ReadAllText(Path.Combine(Game.Folder, "gpgs-scores")));

            Host.Tap("LeaderboardsButton");
            Host.Wait(2);
            var board = Host.Screen("LeaderboardsWindow(Clone)");
            Assert.Contains("title [TextMeshProUGUI] \"Classic\"", board);
            // The own row shows the name Player and the reported score, as children of OwnRow in
            // the dump.
            Assert.Contains("OwnRow(Clone) [LeaderboardItem]\n      name [TextMeshProUGUI] \"Player\"\n      score [TextMeshProUGUI] \"0\"", board);
        }

        [Fact]
        public void FromLevelFiveTheRateWindowOpensOnceAndStarsPickMailOrStore()
        {
            Menu();
            // One point past level 5, then 15 s for the level-up to finish.
            Holder<ProgressData>().Data.Points = Levels.LevelToPoints(5) + 1;
            Host.Wait(15);
            var printed = Game.Printed(() =>
            {
                Host.Tap("PlayClassic");
                Host.Wait(6);
                Host.Key("Escape");
                Host.Wait(3);
                Host.Tap("LevelExitWindow(Clone)/acceptButton");
                Host.Wait(3);
                Host.Tap("FinishLevelWindow(Clone)/closeButton");
                Host.Wait(3);
                // Three stars send the player to a support mail link rather than the store.
                Host.Tap("Star3");
                Host.Tap("RateWindow(Clone)/accept");
                Host.Wait(3);
            });
            Assert.Contains("open url: mailto:android.support@mail.example?subject=Game%20rating", printed);

            // The helper does not open the window again once it has been shown, so nothing
            // appears.
            RateWindow.Helper.ShowWindow();
            Assert.DoesNotContain("RateWindow", Host.Screen("Windows"));

            // Opening it directly still works; five stars send the player to the store page.
            WindowsManager.Open<RateWindow>();
            Host.Wait(1);
            printed = Game.Printed(() =>
            {
                Host.Tap("Star5");
                Host.Tap("RateWindow(Clone)/accept");
            });
            Assert.Contains("open url: market://details?id=", printed);
        }

        [Fact]
        public void LanguageAndMusicButtonsSwitchAndAreKeptAcrossARestart()
        {
            Menu();
            Host.Tap("GameServicesButton");
            // The settings are reached through the game services window's settings button; music
            // starts at full volume.
            Host.Tap("SettingsWindow/button");
            Host.Wait(1);
            Assert.Contains("\"You are signed in\"", Host.Screen("GameCenterWindow(Clone)"));
            Assert.Equal(1f, MusicSource().volume);

            // One tap each switches the texts to Russian and mutes music, seen as the crossed icon
            // and volume 0.
            Host.Tap("LangButton");
            Host.Tap("MusicButton");
            Host.Wait(1);
            Assert.Contains("\"Вы вошли в игру\"", Host.Screen("GameCenterWindow(Clone)"));
            Assert.Contains("sprite=LangRu", Host.Screen("LangButton"));
            Assert.Contains("cross", Host.Screen("MusicButton"));
            Assert.Equal(0f, MusicSource().volume);

            // After a restart both settings come back as saved.
            Game.Restart();
            Host.Tap("GameServicesButton");
            Host.Tap("SettingsWindow/button");
            Host.Wait(1);
            Assert.Contains("\"Вы вошли в игру\"", Host.Screen("GameCenterWindow(Clone)"));
            Assert.Contains("cross", Host.Screen("MusicButton"));
            Assert.Equal(0f, MusicSource().volume);

            // Second taps switch back to English and full volume.
            Host.Tap("LangButton");
            Host.Tap("MusicButton");
            Host.Wait(1);
            Assert.Contains("\"You are signed in\"", Host.Screen("GameCenterWindow(Clone)"));
            Assert.DoesNotContain("cross", Host.Screen("MusicButton"));
            Assert.Equal(1f, MusicSource().volume);
        }

        /// <summary>
        /// Single throws unless exactly one source has the MainTheme clip.
        /// </summary>
        static AudioSource MusicSource() => UnityEngine.Object.FindObjectsOfType<AudioSource>().Single(s => s.clip != null && s.clip.name == "MainTheme");

        [Fact]
        public void ANewPlayerGetsTheFiveTutorialStepsInOrderEachPassedOnceAndSaved()
        {
            Game.Launch();
            // The daily window is marked as shown today, so only the tutorial greets the new
            // player.
            Holder<DailyData>().Data.LastShowTime = DateTime.Now;
            Holder<DailyData>().Write();
            Host.Wait(15);
            // Kept as a reference and compared at the end, after the steps have been added to it.
            var passed = Holder<TutorialsData>().Data.StepsPassed;
            Assert.Contains("\"Hello! Welcome to the candy world!\"", Host.Screen("Tutorial"));

            Host.Tap("StepView(Clone)/button");
            Host.Wait(1);
            Assert.Contains("\"Tap Play to start a game\"", Host.Screen("Tutorial"));

            Host.Tap("PlayClassic");
            Host.Wait(4);
            Assert.Contains("FaqWindow(Clone)", Host.Screen("Windows"));
            // The tutorial board: the same fixed seed for every new player.
            Assert.Equal("PRGOYPG", string.Concat(Enumerable.Range(0, 7).Select(i => "RBGPOY"[(int)Color(i, 0)])));

            Host.Tap("FaqWindow(Clone)/closeButton");
            Host.Wait(2);
            Assert.Contains("\"Swap two candies to make a row of three\"", Host.Screen("Tutorial"));
            // A swap that really scores, so the step sees a match and moves on.
            var (a, b) = ScoringSwap();
            Host.Tap(Tile(a));
            Host.Tap(Tile(b));
            Host.Wait(3);
            Assert.DoesNotContain("Swap two candies", Host.Screen("Tutorial"));

            // Leaving the level leads back to the menu, where the last step shows.
            Host.Key("Escape");
            Host.Wait(2);
            Host.Tap("LevelExitWindow(Clone)/acceptButton");
            Host.Wait(3);
            Host.Tap("FinishLevelWindow(Clone)/closeButton");
            Host.Wait(6);
            Assert.Contains("\"Well done! Play more to reach new levels\"", Host.Screen("Tutorial"));
            // Play, tapped while this step shows, passes no earlier step again: the step stays until
            // its button is tapped, and then the back key works in the level.
            Host.Tap("PlayClassic");
            Host.Wait(4);
            Assert.Contains("\"Well done! Play more to reach new levels\"", Host.Screen("Tutorial"));
            Host.Tap("StepView(Clone)/button");
            Host.Wait(1);
            // All five steps passed, once each and in order.
            Assert.Equal(new[] { typeof(FirstStep), typeof(SecondStep), typeof(ThirdStep), typeof(ForthStep), typeof(FifthStep) }, passed);
            Assert.False(Tutorial.Any);
            Host.Key("Escape");
            Host.Wait(2);
            Assert.Contains("LevelExitWindow(Clone)", Host.Screen("Windows"));

            Game.Restart();
            // The steps are saved: after a restart the count stays 5 and no step view shows.
            Assert.Equal(5, Holder<TutorialsData>().Data.StepsPassed.Count);
            Assert.DoesNotContain("StepView", Host.Screen("Tutorial"));
        }

        /// <summary>
        /// Resolved on each use from the loaded level scene.
        /// </summary>
        static DiContainer GameContainer => Game.Level;

        /// <summary>
        /// The cast is unchecked, so every cell read must hold a colourable item.
        /// </summary>
        static ItemColor Color((int i, int j) at) => ((IColorable)GameContainer.Resolve<Field>()[at.i, at.j].Item).Color;
        static ItemColor Color(int i, int j) => Color((i, j));

        static string Tile((int i, int j) at)
        {
            // Same path scheme as in LevelEndTests: the view's name plus its index among
            // same-named siblings.
            var view = GameContainer.Resolve<Field.View>()[GameContainer.Resolve<Field>()[at.i, at.j].Item].transform;
            return "Items/" + view.name + "[" + view.parent.Cast<Transform>().Where(t => t.name == view.name).ToList().IndexOf(view) + "]";
        }

        // The first swap of two neighbours that lines up three of a colour on the 7 x 8 board.
        static ((int, int), (int, int)) ScoringSwap()
        {
            // A copy of the colours, so trial swaps change nothing in the game.
            var grid = new ItemColor[7, 8];
            for (var i = 0; i < 7; i++)
                for (var j = 0; j < 8; j++)
                    grid[i, j] = Color(i, j);
            bool Run(int i, int j)
            {
                // Walks from (i, j) in one direction while the colour matches the cell's, stopping
                // at the board's edge.
                int Count(int di, int dj)
                {
                    var n = 0;
                    for (int x = i + di, y = j + dj; x >= 0 && x < 7 && y >= 0 && y < 8 && grid[x, y] == grid[i, j]; x += di, y += dj) n++;
                    return n;
                }
                // Two matches on one axis plus the cell make three: one on each side along that
                // axis, 1 + 1 = 2, is a run.
                return Count(1, 0) + Count(-1, 0) >= 2 || Count(0, 1) + Count(0, -1) >= 2;
            }
            // Tries each cell's neighbour at i + 1, then at j + 1, in row order; each pair is
            // swapped in the copy, tested at both cells and swapped back before the next try.
            for (var i = 0; i < 7; i++)
                for (var j = 0; j < 8; j++)
                    foreach (var (x, y) in new[] { (i + 1, j), (i, j + 1) })
                    {
                        if (x >= 7 || y >= 8) continue;
                        (grid[i, j], grid[x, y]) = (grid[x, y], grid[i, j]);
                        var run = Run(i, j) || Run(x, y);
                        (grid[i, j], grid[x, y]) = (grid[x, y], grid[i, j]);
                        if (run) return ((i, j), (x, y));
                    }
            // Reached only when no swap of neighbours lines up three.
            throw new InvalidOperationException("no scoring swap");
        }

        [Fact]
        public void MenuGrannyHidesWhileAWindowIsOpenAndAmbientItemsPlayWhenTapped()
        {
            Menu();
            var granny = Host.Find("MenuGranny").transform;
            Host.Tap("ShopButton");
            Host.Wait(10);
            // With the shop open she sinks to y = -10.
            Assert.Equal(-10f, granny.localPosition.y, 3);

            // Eight seconds after the window closes she comes up and plays an idle.
            Host.Tap("ShopWindow(Clone)/closeButton");
            // 8.7 s covers the 8 s delay plus her rise.
            Host.Wait(8.7f);
            Assert.Equal(10f, granny.localPosition.y, 3);
            Assert.Contains("anim=RouletteIdle", Host.Screen("MenuGranny"));

            // The tap plays its sound, seen as audio: Lamp in the caught output, and starts its
            // animation within one frame.
            var printed = Game.Printed(() =>
            {
                Host.Tap("Lamp");
                Host.Frame();
            });
            Assert.Contains("audio: Lamp", printed);
            Assert.Contains("anim=animation", Host.Screen("Lamp"));
        }

        [Fact]
        public void BackKeyInTheMenuQuits()
        {
            Menu();
            // In the menu with no window open, the back key quits, which Host.Quitting records.
            Host.Key("Escape");
            Host.Wait(1);
            Assert.True(Host.Quitting);
        }
    }
}
