/*
 * End-to-end tests that drive the game through the Host and Game helpers. They cover saving and
 * cloud mirroring, analytics delivery to a local server process, push reminders, the rate window's
 * mail link, cheat controls and the music setting. Both tests that use analytics start the server
 * with StartServer, poll with Until while frames advance, and kill the server in a finally block
 * before reading its log. ServerLog reads the log file the server writes into Game.Folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Match3.Player;
using Mitaro.Obscuring;
using UnityEngine;
using UnityEngine.SceneManagement;
using ValviNia;
using ValviNia.Analytics.Tracker;
using ValviNia.Game;
using ValviNia.Game.Items.Model;
using ValviNia.Languages;
using ValviNia.UI.Windows;
using ValviNia.UI.Windows.Rate;
using Xunit;

namespace Match3.Tests
{
    public class ServicesTests
    {
        /// <summary>
        /// The prefs key holding the encrypted save; the tests compare its string value and never
        /// parse it.
        /// </summary>
        const string SaveKey = "a===@c34";

        [Fact]
        public void EarningsAreFlushedEncryptedMirroredToTheCloudAndComeBackOnANewInstall()
        {
            Game.Start();
            // The cloud save's file in the data folder; after a flush its content must equal the
            // prefs string.
            var cloud = Path.Combine(Game.Folder, "gpgs-save-save");
            Resource.AddModel(Resource.Type.Coins, 100);
            // Two seconds let the pending save flush both to prefs and to the cloud file.
            Host.Wait(2);
            var saved = PlayerPrefs.GetString(SaveKey);
            Assert.Equal(saved, File.ReadAllText(cloud));
            Resource.AddModel(Resource.Type.Pin, 4);
            // Pausing flushes the second change with no wait, so the stored string already differs
            // from the first save.
            Host.Pause();
            Assert.NotEqual(saved, PlayerPrefs.GetString(SaveKey));
            // "oins" matches both "coins" and "Coins", so the field name spelled either way must
            // be absent.
            Assert.DoesNotContain("oins", PlayerPrefs.GetString(SaveKey));

            Game.Restart();
            // 600 is the starting 500 coins (the balance the event test expects) plus the 100
            // added, read back after the restart.
            Assert.Equal(600, Resource.Get(Resource.Type.Coins));

            // A new install: the prefs are gone, the signed-in player's cloud copy is not.
            File.Delete(Path.Combine(Game.Folder, "PlayerPrefs.txt"));
            Host.Reset(Game.Folder);
            CryptedPrefs.DeleteAll();
            // Registering scenes and loading scene 0 starts the game from scratch; 15 seconds
            // cover the start-up and the cloud load, so the coins can only come from the cloud
            // copy.
            Scenes.Register();
            SceneManager.LoadScene(0);
            Host.Wait(15);
            Assert.Equal(600, Resource.Get(Resource.Type.Coins));
        }
    
        [Fact]
        public void EventsKeptWhileTheServerIsDownReachItLaterInPacketsWithFillersFields()
        {
            Game.Start();
            var storage = EventTracker.Instance.EventStorage;
            // With no server running, the event raised by the pause and resume stays in storage;
            // the sleep and frame give it time to get there.
            Host.Pause();
            Host.Resume();
            Thread.Sleep(500);
            Host.Frame();
            Assert.Contains(storage.Get(), e => e.ToString().Contains("\"event_id\":\"10.4\""));

            var server = StartServer();
            try
            {
                // Once the server is up, storage must drain; a second pause then sends a new 10.4
                // event as a single /in request with form fields.
                Until(() => !storage.Get().Any());
                Host.Pause();
                Until(() => ServerLog().Contains("event_id=10.4&"));
            }
            finally
            {
                server.Kill();
                server.WaitForExit();
            }
            // Log lines are URL-decoded so the JSON quotes in packet bodies can be matched
            // literally.
            var log = ServerLog().Split('\n').Select(WebUtility.UrlDecode).ToArray();
            Assert.Contains(log, line => line.StartsWith("/packet ") && line.Contains("\"event_id\":\"10.4\""));
            // The /in line must carry the filler fields sent along with the event: version, device
            // model and language, coin balance, level and location mode.
            Assert.Contains(log, line => line.StartsWith("/in ") && line.Contains("event_id=10.4&") && line.Contains("app_version=1.0-1&") &&
                                         line.Contains("device_model=Editor&") && line.Contains("device_language=English&") &&
                                         line.Contains("balance_coin=500&") && line.Contains("level=1&") && line.Contains("location_mode=N/A&"));
        }

        [Fact]
        public void TrackerTestScreenSendsEventsAndPacketsToTheLocalServer()
        {
            Game.Launch("TrackerTest");
            var storage = EventTracker.Instance.EventStorage;
            var server = StartServer();
            try
            {
                Host.Tap("Send event");
                Host.Tap("Fail event");
                // Send event delivers number 0 to /in, while Fail event leaves exactly one event
                // in storage.
                Until(() => ServerLog().Contains("/in event=test&number=0&") && storage.Get().Count() == 1);
                // An event stored while a packet is on its way stays for the next packet.
                Host.Tap("Send packet");
                Host.Tap("Fail event");
                // This is the URL-encoded form of "number":"1", so a packet must carry the event
                // stored while the first packet was in flight.
                Until(() => ServerLog().Contains("%22number%22%3A%221%22"));
                // Each poll taps Send packet again until the event numbered 2 shows up.
                Until(() => { Host.Tap("Send packet"); return ServerLog().Contains("%22number%22%3A%222%22"); });
                Until(() => !storage.Get().Any());
                // A stored event past a window whose entries were sent one by one goes out too.
                Host.Tap("Fail event");
                for (var i = 0; i < 10; i++) Host.Tap("Send event");
                Host.Tap("Fail event");
                // After the ten single sends, at most the two failed events may remain, and packet
                // rounds then empty storage.
                Until(() => storage.Get().Count() <= 2);
                Until(() => { Host.Tap("Send packet"); return !storage.Get().Any(); });
                Host.Tap("EventEmitter on: False");
                Until(() => storage.Get().Any() || ServerLog().Contains("number=15&"));
                Host.Tap("EventEmitter on: True");
                Thread.Sleep(300);
                // Delete events, tapped after the emitter is back on, must leave storage empty.
                Host.Tap("Delete events");
                Assert.Empty(storage.Get());
            }
            finally
            {
                server.Kill();
                server.WaitForExit();
            }
            var packets = ServerLog().Split('\n').Select(WebUtility.UrlDecode).Where(line => line.StartsWith("/packet ")).ToList();
            // Numbering each Send event or Fail event tap in turn gives: 0 sent, 1 and 2 failed
            // around the first packet, 3 failed, 4 to 13 sent, 14 failed; every failed number 1,
            // 2, 3 and 14 must appear in some packet.
            Assert.All(new[] { 1, 2, 3, 14 }, n => Assert.Contains(packets, line => line.Contains("\"number\":\"" + n + "\"")));
        }

        [Fact]
        public void PausingWithFewerThanFiveLivesSchedulesTheRemindersAndResumingCancelsThem()
        {
            Game.Start();
            // Taking two lives puts them below five, so the pause schedules reminders.
            Resource.AddModel(Resource.Type.Lives, -2);

            var now = DateTime.Now;
            // Output is captured during the pause; each reminder is printed as time, title and
            // message lines, and after is its delay from now.
            var printed = Game.Printed(Host.Pause);
            var reminders = Regex.Matches(printed, @"time:(.*)\ntitle:ValviNia\nmessage:(.*)\n")
                .Select(m => (after: DateTime.Parse(m.Groups[1].Value) - now, text: m.Groups[2].Value)).ToList();

            // Only reminders falling between 10:00 and 20:59 are kept; the comeback ones skip day 1
            // when the lives one is kept.
            bool Daytime(DateTime time) => time.Hour > 9 && time.Hour < 21;
            var lives = reminders.Where(r => r.text == Localization.GetText(LocalizationItem.PushLives)).ToList();
            // The lives reminder falls one hour ahead and is kept only if that moment is in
            // daytime; 3590 to 3601 seconds allows for the time spent before the pause.
            Assert.Equal(Daytime(now.AddHours(1)) ? 1 : 0, lives.Count);
            Assert.All(lives, r => Assert.InRange(r.after.TotalSeconds, 3590, 3601));
            // Delays are rounded to whole days: at 14:00 the lives reminder is kept, so days 2, 5,
            // 7, 10, 14, 17 and 21 are expected; at 22:00 none are.
            Assert.Equal(Daytime(now) ? new[] { 1, 2, 5, 7, 10, 14, 17, 21 }.Skip(lives.Count) : new int[0],
                reminders.Except(lives).Select(r => (int) Math.Round(r.after.TotalDays)));
            Assert.Contains("CancelAllNotifications", Game.Printed(Host.Resume));
        }

        [Fact]
        public void LowRatingOpensTheSupportMailWithTheDeviceIdVersionAndModel()
        {
            Game.Start();
            WindowsManager.Open<RateWindow>();
            Host.Wait(1);
            // Tapping Star2 picks two stars; accepting then prints the URL it opens.
            Host.Tap("Star2");

            var url = Game.Printed(() => Host.Tap("accept")).Trim();

            Assert.StartsWith("open url: mailto:android.support@mail.example?subject=", url);
            // The URL is unescaped before matching, since the body travels escaped; id, version
            // and model must sit on consecutive lines.
            Assert.Contains("Id: " + SystemInfo.deviceUniqueIdentifier + "\nVersion: 1.0-1\nDevice: " + SystemInfo.deviceModel + "\n",
                Uri.UnescapeDataString(url));
        }

        [Fact]
        public void CheatBlocksSetValuesClearDataPaintTilesCollapseAndWin()
        {
            Game.Start("Cheats");
            Host.Type("Coins", "1234");
            Host.Tap("Coins/Apply");
            // Screen dumps show text values in quotes, so the new coin count is matched as a
            // quoted string.
            Assert.Contains("\"1234\"", Host.Screen("Menu/CoinsButton"));
            Host.Type("Level", "3");
            Host.Tap("Level/Apply");
            Host.Wait(6);
            Assert.Contains("levelText [TextMeshProUGUI] \"3\"", Host.Screen("Menu/ProgressCounter"));

            // The cloud copy keeps only what is written after the Clear: the data it lacks starts anew.
            Host.Tap("Clear");
            Host.Wait(2);
            // Restarting after Clear must log no exception, and coins and level come back as the
            // fresh 500 and 1.
            Assert.DoesNotContain("exception", Game.Printed(() => Game.Restart("Cheats")));
            Assert.Contains("\"500\"", Host.Screen("Menu/CoinsButton"));
            Assert.Contains("levelText [TextMeshProUGUI] \"1\"", Host.Screen("Menu/ProgressCounter"));
            Host.Tap("ClearCloud");
            // ClearCloud removes the cloud file outright.
            Assert.False(File.Exists(Path.Combine(Game.Folder, "gpgs-save-save")));

            Host.Tap("PlayClassic");
            Host.Wait(4);
            Host.Type("Moves", "3");
            Host.Tap("Moves/Apply");
            Assert.Contains("Amount [TextMeshProUGUI] \"3\"", Host.Screen("MovesTime"));

            // The multiplier is read first so the win can be checked as a raise of exactly one.
            var multiplier = GameParameters.Multiplier;
            Host.Tap("Win");
            Host.Wait(5);
            Assert.Equal(multiplier + 1, GameParameters.Multiplier);
            Host.Tap("Collapse");
            Host.Wait(3);
            Assert.DoesNotContain("\"0\"", Host.Screen("Scores"));

            // The regex picks a plain tile, with super type 0 and a color from 1 to 5, and keeps
            // its indexed name to tap and inspect that same tile.
            var tile = Regex.Match(Host.Screen("Items"), @"(TileView\(Clone\)\[\d+\]) .* SuperType=0 Color=[1-5]").Groups[1].Value;
            Host.Tap("Red");
            Assert.Contains("sprite=Red", Host.Screen("Status"));
            // With Red selected, tapping the tile repaints it; with Cross selected, the next tap
            // turns it into a cross super tile.
            Host.Tap(tile);
            Assert.Contains("Color=" + (int) ItemColor.Red, Host.Screen(tile));
            Host.Tap("Cross");
            Host.Tap(tile);
            Assert.Contains("SuperType=" + (int) SuperType.Cross, Host.Screen(tile));
        }

        [Fact]
        public void MutedMusicStaysSilentAcrossARestartWhileSoundsPlay()
        {
            Game.Start();
            // Volume starts at 1 and drops to 0 after the music button; the restart must read the
            // muted setting back while button sounds still play.
            Assert.Equal(1, MainTheme().volume);
            Host.Tap("SettingsWindow/button");
            Host.Wait(1);
            Host.Tap("MusicButton");
            Host.Wait(1);
            Assert.Equal(0, MainTheme().volume);

            Game.Restart();
            Host.Wait(5);
            Assert.Equal(0, MainTheme().volume);
            Assert.Contains("audio: PlayButton", Game.Printed(() => Host.Tap("PlayClassic")));
        }

        /// <summary>
        /// Single throws unless exactly one audio source has the MainTheme clip.
        /// </summary>
        static AudioSource MainTheme() => UnityEngine.Object.FindObjectsOfType<AudioSource>().Single(source => source.clip != null && source.clip.name == "MainTheme");

        static string ServerLog()
        {
            var log = Path.Combine(Game.Folder, "analytics.log");
            // Empty text until the file exists lets polling start before the first request.
            return File.Exists(log) ? File.ReadAllText(log) : "";
        }

        // The analytics server stand-in on 127.0.0.1:80, logging into the game's data folder; the
        // code's analytics hosts point here, as start.sh sets them.
        static Process StartServer()
        {
            // The analytics host names are mapped to the local address only once, so repeat runs
            // add no duplicate lines.
            if (!File.ReadAllText("/etc/hosts").Contains("analytics.example"))
                File.AppendAllText("/etc/hosts", "127.0.0.1 analytics.example tracker.example\n");
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Match3.sln"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            var start = new ProcessStartInfo("dotnet", Path.Combine(root, "stubs/AnalyticsServer/bin/Debug/net10.0/AnalyticsServer.dll")) { RedirectStandardOutput = true };
            // MATCH3_DATA tells the server to log into the same folder ServerLog reads.
            start.Environment["MATCH3_DATA"] = Game.Folder;
            var server = Process.Start(start);
            // Output is read asynchronously, so a full redirected pipe cannot block the server.
            server.BeginOutputReadLine();
            Until(() =>
            {
                // The server counts as ready once a TCP connect to port 80 succeeds; a refused
                // connect throws SocketException and polling goes on.
                try { new TcpClient("127.0.0.1", 80).Dispose(); return true; }
                catch (SocketException) { return false; }
            });
            return server;
        }

        // Runs frames until the condition holds, giving the tracker's web requests real time.
        static void Until(Func<bool> done)
        {
            // At most 300 rounds of a 30 ms sleep plus a frame, about nine seconds; the final
            // assert fails the test if the condition still does not hold.
            for (var i = 0; i < 300 && !done(); i++)
            {
                Thread.Sleep(30);
                Host.Frame();
            }
            Assert.True(done());
        }
    }
}
