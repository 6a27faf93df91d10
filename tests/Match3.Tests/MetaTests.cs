using System;
using System.IO;
using System.Linq;
using Mitaro.Obscuring;
using ValviNia;
using ValviNia.Achievements;
using ValviNia.Counters;
using ValviNia.Data;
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
        static CryptedDataHolder<T> Holder<T>() where T : ICryptedPrefsData, new() => ProjectContext.Instance.Container.Resolve<CryptedDataHolder<T>>();

        // A player past the tutorial who has had today's daily bonus, in the menu.
        static void Menu()
        {
            Game.Launch();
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
            Host.Tap("WheelButton");
            Host.Wait(3);
            Assert.Equal("Menu", RoomManager.Current);

            Holder<WheelData>().Data.Locked = false;
            Host.Wait(1);
            Host.Tap("WheelButton");
            Host.Wait(4);
            Assert.Equal("Wheel", RoomManager.Current);

            Resource.SetModel(Resource.Type.Spin, 1);
            Resource.SetModel(Resource.Type.Coins, 0);
            var rewards = Resource.Get(Resource.Type.Lives) + Resource.Get(Resource.Type.Pin) + Resource.Get(Resource.Type.Turner) + Resource.Get(Resource.Type.Blender);
            var reward = Wheel.Reward.Error;
            Wheel.OnRoll += r => reward = r;
            Host.Tap("RollButton");
            Host.Frame();
            Assert.Contains("anim=RouletteRoll", Host.Screen("WheelGranny"));
            Host.Wait(3.1f);
            var won = reward != Wheel.Reward.Empty1 && reward != Wheel.Reward.Empty2;
            Assert.Contains(won ? "anim=RouletteWin" : "anim=RouletteLose", Host.Screen("WheelGranny"));
            Assert.Equal(0, Resource.Get(Resource.Type.Spin));
            var paid = Resource.Get(Resource.Type.Lives) + Resource.Get(Resource.Type.Pin) + Resource.Get(Resource.Type.Turner) + Resource.Get(Resource.Type.Blender) - rewards;
            Assert.Equal(!won ? 0 : reward.ToString().EndsWith("X2") ? 2 : 1, paid);

            // No spin and no coins to buy one: the shop is asked, nothing rolls.
            reward = Wheel.Reward.Error;
            Host.Tap("RollButton");
            Host.Wait(1);
            Assert.Equal(Wheel.Reward.Error, reward);
            Assert.Equal(0, Resource.Get(Resource.Type.Spin));
            Assert.Contains("ShopWindow", Host.Screen("Windows"));

            Host.Tap("ShopWindow(Clone)/closeButton");
            Host.Wait(2);
            Host.Key("Escape");
            Host.Wait(5);
            Assert.Equal("Menu", RoomManager.Current);
        }

        [Fact]
        public void LevelsUnlockAnAchievementThatPaysReachesTheServiceAndIsListedWithProgress()
        {
            Menu();
            var lives = Resource.Get(Resource.Type.Lives);

            // Level 1 to 2 counts two levels: FirstSteps (2) unlocks, JustTheBeginning (5) is at 40%.
            Holder<ProgressData>().Data.Points = Levels.LevelToPoints(2) + 1;
            Host.Wait(6);
            Assert.Contains("icon [Image] sprite=FirstSteps", Host.Screen("AchievementPopup(Clone)"));
            Assert.Equal(lives + 1, Resource.Get(Resource.Type.Lives));
            Assert.Contains("ACHIEVEMENT_ID_FIRST_STEPS", File.ReadAllText(Path.Combine(Game.Folder, "gpgs-achievements")));

            Host.Tap("AchievementsButton");
            Host.Wait(8);
            var list = Host.Screen("AchievementsWindow(Clone)");
            Assert.Contains("title [TextMeshProUGUI] \"First steps\"", list);
            Assert.Contains("progress [TextMeshProUGUI] \"40.00%\"", list);
            Assert.Equal(AchievementsManager.Achievements.Count, list.Split('\n').Count(l => l.Contains("AchievementItem(Clone)")));
        }

        [Fact]
        public void GameServicesSignInAndOpenTheirScreensAndTheLeaderboardShowsTheReportedScore()
        {
            Menu();
            Host.Tap("GameServicesButton");
            Host.Wait(2);
            Assert.Contains("\"You are signed in\"", Host.Screen("GameCenterWindow(Clone)"));
            var printed = Printed(() =>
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
            Assert.Equal("LEADERBOARD_ID_CLASSIC\tlocal\t0\n", File.ReadAllText(Path.Combine(Game.Folder, "gpgs-scores")));

            Host.Tap("LeaderboardsButton");
            Host.Wait(2);
            var board = Host.Screen("LeaderboardsWindow(Clone)");
            Assert.Contains("title [TextMeshProUGUI] \"Classic\"", board);
            Assert.Contains("OwnRow(Clone) [LeaderboardItem]\n      name [TextMeshProUGUI] \"Player\"\n      score [TextMeshProUGUI] \"0\"", board);
        }

        [Fact]
        public void FromLevelFiveTheRateWindowOpensOnceAndStarsPickMailOrStore()
        {
            Menu();
            Holder<ProgressData>().Data.Points = Levels.LevelToPoints(5) + 1;
            Host.Wait(15);
            var printed = Printed(() =>
            {
                Host.Tap("PlayClassic");
                Host.Wait(4);
                Host.Key("Escape");
                Host.Wait(2);
                Host.Tap("LevelExitWindow(Clone)/acceptButton");
                Host.Wait(3);
                Host.Tap("FinishLevelWindow(Clone)/closeButton");
                Host.Wait(3);
                Host.Tap("Star3");
                Host.Tap("RateWindow(Clone)/accept");
                Host.Wait(3);
            });
            Assert.Contains("open url: mailto:android.support@mail.example?subject=Game%20rating", printed);

            RateWindow.Helper.ShowWindow();
            Assert.DoesNotContain("RateWindow", Host.Screen("Windows"));

            WindowsManager.Open<RateWindow>();
            Host.Wait(1);
            printed = Printed(() =>
            {
                Host.Tap("Star5");
                Host.Tap("RateWindow(Clone)/accept");
            });
            Assert.Contains("open url: market://details?id=", printed);
        }

        static string Printed(Action act)
        {
            var output = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try { act(); }
            finally { Console.SetOut(output); }
            return printed.ToString();
        }

        [Fact]
        public void LanguageAndMusicButtonsSwitchAndAreKeptAcrossARestart()
        {
            Menu();
            Host.Tap("GameServicesButton");
            Host.Tap("SettingsWindow/button");
            Host.Wait(1);
            Assert.Contains("\"You are signed in\"", Host.Screen("GameCenterWindow(Clone)"));
            Assert.Equal(1f, MusicSource().volume);

            Host.Tap("LangButton");
            Host.Tap("MusicButton");
            Host.Wait(1);
            Assert.Contains("\"Вы вошли в игру\"", Host.Screen("GameCenterWindow(Clone)"));
            Assert.Contains("sprite=LangRu", Host.Screen("LangButton"));
            Assert.Contains("cross", Host.Screen("MusicButton"));
            Assert.Equal(0f, MusicSource().volume);

            Game.Restart();
            Host.Tap("GameServicesButton");
            Host.Tap("SettingsWindow/button");
            Host.Wait(1);
            Assert.Contains("\"Вы вошли в игру\"", Host.Screen("GameCenterWindow(Clone)"));
            Assert.Contains("cross", Host.Screen("MusicButton"));
            Assert.Equal(0f, MusicSource().volume);

            Host.Tap("LangButton");
            Host.Tap("MusicButton");
            Host.Wait(1);
            Assert.Contains("\"You are signed in\"", Host.Screen("GameCenterWindow(Clone)"));
            Assert.DoesNotContain("cross", Host.Screen("MusicButton"));
            Assert.Equal(1f, MusicSource().volume);
        }

        static AudioSource MusicSource() => UnityEngine.Object.FindObjectsOfType<AudioSource>().Single(s => s.clip != null && s.clip.name == "MainTheme");
    }
}
