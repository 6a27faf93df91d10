/*
 * Runs the menu side of the game for a new player: level progress and its rewards, lives and their
 * timer, the shop for coins and for billing, and the daily window. StartInMenu gives a test the
 * menu with the daily window closed, and Holder resolves saved-data holders from the project
 * container on each call. Analytics stands in for the analytics server: it listens on a free local
 * port and repoints the tracker at it, so a test creates it before the actions whose reports it
 * checks and disposes it at the end. Checks read shown text through Game.Text and whole
 * hierarchies through Host.Screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Mitaro.Obscuring;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using ValviNia;
using ValviNia.Analytics.Tracker;
using ValviNia.Counters;
using ValviNia.Data;
using ValviNia.IAPs;
using ValviNia.Rooms;
using Match3.Player;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace Match3.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Resolves on each call, so after a scene reload it returns whatever holder the project
        /// container now gives.
        /// </summary>
        static CryptedDataHolder<T> Holder<T>() where T : class, ICryptedPrefsData, new() =>
            ProjectContext.Instance.Container.Resolve<CryptedDataHolder<T>>();


        // A new player in the menu with the daily window closed unpicked.
        static void StartInMenu()
        {
            Game.Start();
            // Closed without picking a card, so no daily reward changes the counters these tests
            // compare.
            Host.Tap("DailyWindow(Clone)/closeButton");
            Host.Wait(1);
        }

        [Fact]
        public void PointsRaiseTheLevelOneLevelAtATimeAndPayEachReward()
        {
            StartInMenu();
            var progress = Holder<ProgressData>();
            var boosters = Holder<BoostersData>().Data;
            var before = new[] { boosters.Turner, boosters.Pin, boosters.Blender };
            // One point past level 15's threshold; PointsToLevel of this value is 15.
            var points = Levels.LevelToPoints(15) + 1;

            // Points that come while the bar still moves carry it on to them.
            progress.Data.Points += 100;
            // The second 100 comes 0.3 s in, while the bar still fills from the first.
            Host.Wait(0.3f);
            progress.Data.Points += 100;
            Host.Wait(2);
            // The fill is the share of level 2's threshold reached: 200 points fill 200 /
            // LevelToPoints(2) of the bar, compared to three decimals.
            Assert.Equal(200f / Levels.LevelToPoints(2), Host.Find("ProgressCounter/progress/fill").transform.localScale.x, 3);

            // What FinishLevelWindow's accept does with a finished level's score.
            progress.Data.Points += points;
            // The 3 s wait samples the level text while the level-ups are still running.
            progress.Write();
            Host.Wait(3);
            var shown = int.Parse(Game.Text("ProgressCounter/levelText"));
            Host.Wait(40);

            // A level shown between 2 and 14 proves the counter passes through the levels rather
            // than jumping to 15.
            Assert.InRange(shown, 2, 14);
            Assert.Equal(15, Levels.PointsToLevel(points));
            Assert.Equal(15, (int)progress.Data.Level);
            Assert.Equal("15", Game.Text("ProgressCounter/levelText"));
            // At level 15 all three boosters and the wheel are unlocked.
            Assert.False(boosters.TurnerLocked || boosters.PinLocked || boosters.BlenderLocked || Holder<WheelData>().Data.Locked);
            // Three Turners at 3, Pins at 5 and Blenders at 13.
            Assert.Equal(before.Select(n => n + 3), new[] { boosters.Turner, boosters.Pin, boosters.Blender });
            // The last reward popup is still open after the level-ups.
            Assert.Equal("You got a reward!", Game.Text("Windows/RewardPopup(Clone)/Message"));
        }

        static void PlayAndLeave()
        {
            // Leaves through RoomManager.Exit rather than the back key, then accepts the exit and
            // finish windows; the waits cover the level's load and the way back to the menu.
            Host.Tap("PlayClassic");
            Host.Wait(5);
            RoomManager.Exit();
            Host.Wait(1);
            Host.Tap("LevelExitWindow(Clone)/acceptButton");
            Host.Wait(2);
            Host.Tap("FinishLevelWindow(Clone)/acceptButton");
            Host.Wait(6);
        }

        [Fact]
        public void LeavingALevelSpendsALifeThatComesBackOnTimeAlsoAcrossARestart()
        {
            StartInMenu();
            // A score of 0 is no new record: no NewRecord achievement pays the life back.
            PlayAndLeave();

            Assert.Equal("Menu", RoomManager.Current);
            // Five lives at start, one spent by leaving; the cooldown starts at a full period,
            // 30:00 or a second or so under by the time it is read.
            Assert.Equal("4", Game.Text("Menu/LivesCounter"));
            Assert.Matches("^(29:[0-5][0-9]|30:00)$", Game.Text("Menu/LivesCooldown"));

            var lives = Holder<LivesData>();
            // Moving the timer a minute back takes a minute off the cooldown, so it shows 28:.
            lives.Data.Timer = lives.Data.Timer.AddSeconds(-60);
            Host.Wait(0.1f);
            Assert.StartsWith("28:", Game.Text("Menu/LivesCooldown"));
            // Together with the first shift this moves the timer a whole period back, so one life
            // is due and the counter is full again.
            lives.Data.Timer = lives.Data.Timer.AddSeconds(60 - Constants.SECONDS_FOR_LIFE);
            Host.Wait(1);
            Assert.Equal("5", Game.Text("Menu/LivesCounter"));
            Assert.Equal("FULL", Game.Text("Menu/LivesCooldown"));

            // A restart after three periods and a half away with three lives missing: the timer is moved
            // back once the saved data is read, before the menu's counters run.
            Host.Reset(Game.Folder);
            CryptedPrefs.Read();
            Scenes.Register();
            SceneManager.LoadScene(0);
            Host.Wait(1);
            lives = Holder<LivesData>();
            lives.Data.Lives = 2;
            // Two lives and 3.5 periods elapsed: three lives are due, 2 + 3 = 5, and the half
            // period is left over.
            lives.Data.Timer = DateTime.UtcNow.AddSeconds(-3.5 * Constants.SECONDS_FOR_LIFE);
            Host.Wait(15);
            Assert.Equal(5, Resource.Get(Resource.Type.Lives));
        }

        [Fact]
        public void CoinsButtonShowsTheBalanceThatBuyingSpendsAndTooFewAsksForCoins()
        {
            StartInMenu();
            // A new player's 500 coins.
            Assert.Equal("500", Game.Text("Menu/CoinsButton"));

            Host.Tap("Menu/CoinsButton");
            Host.Wait(1);
            Assert.NotNull(Host.Find("ShopWindow(Clone)/CoinsPage"));
            // The store gives no prices here: each pack shows its configured one.
            Assert.Equal("14.99", Game.Text("CoinsPage/Coins10000/price"));
            Host.Tap("BoostersTab");
            // The Pin pack costs 200: 500 becomes 300.
            Host.Tap("Pin");
            Host.Wait(1);
            Assert.Equal("300", Game.Text("Menu/CoinsButton"));

            Host.Tap("LivesTab");
            // Life50 costs more than the 300 left, so the balance stays and a not-enough-coins
            // message opens together with a second shop.
            Host.Tap("Life50");
            Host.Wait(1);
            Assert.Equal("300", Game.Text("Menu/CoinsButton"));
            Assert.Contains("\"Not enough coins\"", Host.Screen("Windows"));
            var shops = Host.Find("Windows").GetComponentsInChildren<ValviNia.UI.Windows.Shop.ShopWindow>();
            // Two ShopWindow components under Windows: the one opened from the menu and the one
            // opened for the missing coins.
            Assert.Equal(2, shops.Length);
            // The pages are the shop's first children: Coins, Boosters, Lives.
            Assert.Equal(new[] { true, false, false }, Enumerable.Range(0, 3).Select(i => shops[1].transform.GetChild(i).gameObject.activeSelf));
        }

        [Fact]
        public void CoinPacksGoThroughBillingGoodsForCoinsArriveAndEachIsReported()
        {
            StartInMenu();
            // Created before any purchase, so the tracker posts to it; the using declaration
            // disposes it, closing the listener, at the end of the test.
            using var analytics = new Analytics();
            // The shop comes from the first SceneContext found, here the menu's.
            var shop = Object.FindObjectOfType<SceneContext>().Container.Resolve<IShop>();

            shop.Buy(PurchaseItem.Coins400);
            Host.Wait(1);
            // With OpenIAB.Paid unset the billing purchase does not complete and the balance stays
            // 500.
            Assert.Equal(500, Resource.Get(Resource.Type.Coins));
            OnePF.OpenIAB.Paid = true;
            shop.Buy(PurchaseItem.Coins400);
            Host.Wait(1);
            OnePF.OpenIAB.Paid = false;
            // With Paid set the pack arrives: 500 + 400 = 900; the flag is cleared right after the
            // purchase.
            Assert.Equal(900, Resource.Get(Resource.Type.Coins));

            // Goods bought for coins arrive at once: one Blender, five lives, one spin.
            var before = new[] { Resource.Type.Blender, Resource.Type.Lives, Resource.Type.Spin }.Select(Resource.Get).ToArray();
            shop.Buy(PurchaseItem.Blender);
            shop.Buy(PurchaseItem.Life5);
            shop.Buy(PurchaseItem.Spin);
            Assert.Equal(new[] { before[0] + 1, before[1] + 5, before[2] + 1 },
                new[] { Resource.Type.Blender, Resource.Type.Lives, Resource.Type.Spin }.Select(Resource.Get));
            Host.Tap("PlayClassic");
            Host.Wait(5);
            // Moves15 is bought inside a level; the moves counter then reads 50, and by now all
            // 900 coins are spent.
            shop.Buy(PurchaseItem.Moves15);
            Host.Wait(0.1f);
            Assert.Equal("50", Game.Text("MovesTime/Amount"));
            Assert.Equal(0, Resource.Get(Resource.Type.Coins));

            // The wait lets the tracker's posts reach the listener; Sent also spins up to 10 s for
            // each id.
            Host.Wait(2);
            foreach (var id in new[] { "6.1", "6.2", "6.3", "4.2", "5.1" })
                Assert.True(analytics.Sent(id), id);
        }

        [Fact]
        public void DailyWindowOpensOnTheDaysFirstVisitAndPaysAPickAndOneMoreForAVideo()
        {
            // Game.Start alone, because a new player's first visit opens the daily window, which
            // is what this test checks.
            Game.Start();
            var progress = Holder<ProgressData>().Data;
            // Maps the card faces that pay a resource to the resource they raise.
            var types = new Dictionary<string, Resource.Type> { ["Life"] = Resource.Type.Lives, ["Blender"] = Resource.Type.Blender, ["FreeSpin"] = Resource.Type.Spin };
            var points = progress.Points;
            // Counters are read before any pick, so each face's payment can be compared.
            var before = types.Values.ToDictionary(t => t, Resource.Get);

            // A pick turns its card to the reward's face.
            string Pick(string card)
            {
                Host.Tap("DailyWindow(Clone)/" + card);
                Host.Wait(0.1f);
                // The card's Rewards subtree as text; the first word of its second line is taken
                // as the face, compared below with Points and the map's keys.
                return Host.Screen($"DailyWindow(Clone)/{card}/Rewards").Split('\n')[1].Trim().Split(' ')[0];
            }
            // The first card is the free pick; the video window's button grants a second pick,
            // taken on another card.
            var first = Pick("Card1");
            Host.Wait(3);
            Host.Tap("DailyForVideoWindow(Clone)/button");
            Host.Wait(3);
            var second = Pick("Card2");
            Host.Wait(5);

            var faces = new[] { first, second };
            // Each Points face pays 200: one such face raises the total by 200, two by 400.
            Assert.Equal(points + 200 * faces.Count(f => f == "Points"), progress.Points);
            // Achievements may pay lives too.
            foreach (var face in faces.Where(types.ContainsKey))
                Assert.True(Resource.Get(types[face]) >= before[types[face]] + faces.Count(f => f == face), face);
            // The window closes after the picks and does not open again on a restart the same day.
            Assert.Null(Host.Find("DailyWindow(Clone)"));
            Game.Restart();
            Assert.Null(Host.Find("DailyWindow(Clone)"));
        }
    }

    // Takes the tracker's posts in place of the analytics server, from the moment it is made, and keeps
    // each event id sent.
    internal sealed class Analytics : IDisposable
    {
        /// <summary>
        /// Bound to one loopback prefix; its pending wait is what Dispose ends.
        /// </summary>
        readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Every request body received, URL-decoded; shared by the receive loop and Sent, so both
        /// touch it only under a lock on the list.
        /// </summary>
        readonly List<string> _bodies = new List<string>();

        public Analytics()
        {
            // Port 0 lets the OS pick a free port; the TcpListener is stopped at once and that
            // port reused for the HttpListener.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
            free.Stop();
            _listener.Prefixes.Add(url);
            _listener.Start();
            // Single events go to in and batches to packet on the same listener, and both end up
            // in the same body list.
            EventTracker.Instance.Configuration.SingleUrl = url + "in";
            EventTracker.Instance.Configuration.PacketUrl = url + "packet";
            // Started without awaiting, so the constructor returns while the loop waits for the
            // first request.
            Receive();
        }

        /// <summary>
        /// Takes one request at a time: reads and decodes the whole body, stores it and answers
        /// 200, so the tracker sees a delivered post. The loop ends through the empty catch, for
        /// example when Dispose closes the listener and the pending wait throws.
        /// </summary>
        async void Receive()
        {
            try
            {
                while (true)
                {
                    var context = await _listener.GetContextAsync();
                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        // Decoding makes form-encoded bodies plain text, so one pattern matches
                        // them and JSON alike.
                        var body = WebUtility.UrlDecode(reader.ReadToEnd());
                        lock (_bodies) _bodies.Add(body);
                    }
                    context.Response.StatusCode = 200;
                    context.Response.Close();
                }
            }
            catch (Exception) { }
        }

        public bool Sent(string id)
        {
            // Matches event_id followed by = in a form body or ":" in JSON, then the escaped id
            // and a & or closing quote; for "6.1" it accepts event_id=6.1& and rejects 6.10.
            // SpinUntil returns false after 10000 ms without a match.
            var pattern = new Regex("event_id(=|\":\")" + Regex.Escape(id) + "[&\"]");
            // The tracker posts on the thread pool, so the request may still be on its way.
            return System.Threading.SpinWait.SpinUntil(() => { lock (_bodies) return _bodies.Any(pattern.IsMatch); }, 10000);
        }

        /// <summary>
        /// Closing the listener also ends Receive's loop.
        /// </summary>
        public void Dispose()
        {
            _listener.Close();
        }
    }
}
