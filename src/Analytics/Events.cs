/*
 * Turns game, shop, ad and system happenings into analytics events and hands them to the tracker
 * as JSON. Each static method asks the shared factory for a pre-filled Event, stamps an ID, name,
 * category, screen and any figures, then passes it to Send. The dependencies live in static fields
 * that only the constructor assigns, so no static method works until the container has built an
 * Events instance; the constructor also configures the tracker and sends the run event. Send
 * queues events while no tracker is set and flushes that queue, in order, ahead of the next event.
 */
using System.Collections.Generic;

using ValviNia.Config;
using ValviNia.Data;
using ValviNia.Game;
using ValviNia.Game.Boosters;
using ValviNia.Languages;
using ValviNia.Rooms;
using ValviNia.UI.Wheel;
using ValviNia.Analytics.Tracker;

using JetBrains.Annotations;

using Object = UnityEngine.Object;
using Mitaro.Obscuring;
using ValviNia.UI.Windows.Shop;



namespace ValviNia.Analytics
{
    public class Events
    {
        #region Public Fields
        #endregion

        #region Private Fields

        /// <summary>
        /// Static so the static reporting methods can reach them; each construction assigns them,
        /// so a second instance would replace the first one's values.
        /// </summary>
        private static Event.Factory _factory;
        private static MiscData _misc;
        private static PurchasesData _purchases;
        private static EventTracker _tracker;
        /// <summary>
        /// Events created while no tracker was set, kept in creation order and emptied by the next
        /// Send that finds a tracker.
        /// </summary>
        private static List<Event> _needToSend = new List<Event>();

        #endregion

        #region Public Methods

        /// <summary>
        /// Keeps only the data objects from the crypted holders, then configures the tracker. The
        /// assignments must come before Run, which needs _factory to create its event and _tracker
        /// to send it.
        /// </summary>
        public Events(Event.Factory factory,
                      CryptedDataHolder<MiscData> misc,
                      CryptedDataHolder<PurchasesData> purchases,
                      EventTracker tracker)
        {
            _factory = factory;
            _misc = misc.Data;
            _tracker = tracker;
            _purchases = purchases.Data;

            // Replaces the tracker's configuration before the first event goes out, so these
            // endpoints and sizes apply to every later send.
            _tracker.Configuration = new Configuration("1.0", 10, 10)
            {
                PacketUrl = "http://analytics.example/packet",
                SingleUrl = "http://analytics.example/in",
                SessionDuration = 10,
                MaxPackageSize = 10,
                UseSyncWebRequests = false,
                IsDebug = false
            };

            // Sends the run event during construction, making it the first event this class
            // reports.
            Run();
        }

        #region Buttons
        public static void ClickStartGame()
        {
            var @event = _factory.Create();

            @event.ID = "2.1";
            @event.Name = "start game";
            @event.Category = "click start game";
            @event.Screen = "level start";
            
            // EventCount is the number of games played in the current mode: with GamesPlayed 12
            // and ClassicPlayed 5, a classic game reports 5 and any other mode 12 - 5 = 7.
            var classic = _misc.ClassicPlayed;
            @event.EventCount = GameParameters.Mode == GameMode.Classic ? classic : _misc.GamesPlayed - classic;

            Send(@event);
        }

        public static void DailyWindow()
        {
            var @event = _factory.Create();

            @event.ID = "10.18";
            @event.Name = "app daily bonus";
            @event.Category = "screen view";
            @event.Screen = "app daily bonus";

            Send(@event);
        }

        /// <summary>
        /// Reports only the four known rewards; any other value returns before Send, so nothing is
        /// sent. Blender is counted in ItemOperations, while the other rewards use EventValue, with
        /// 200 for points.
        /// </summary>
        public static void DailyBonus(UI.Windows.Daily.DailyBonus.Reward reward)
        {
            var @event = _factory.Create();

            @event.ID = "10.19";
            @event.Name = "app daily bonus";
            @event.Category = "app gift";

            switch (reward)
            {
                case UI.Windows.Daily.DailyBonus.Reward.Points:
                    @event.Label = "xp points";
                    @event.EventValue = 200;
                    break;
                case UI.Windows.Daily.DailyBonus.Reward.Life:
                    @event.Label = "attempts";
                    @event.EventValue = 1;
                    break;
                case UI.Windows.Daily.DailyBonus.Reward.Blender:
                    @event.Label = "Blender";
                    @event.ItemOperations = 1;
                    break;
                case UI.Windows.Daily.DailyBonus.Reward.FreeSpin:
                    @event.Label = "wheel spin";
                    @event.EventValue = 1;
                    break;
                default:
                    return;
            }

            @event.Screen = "app daily bonus";

            Send(@event);
        }

        public static void WheelView()
        {
            var @event = _factory.Create();

            @event.ID = "10.20";
            @event.Name = "wheel of fortune";
            @event.Category = "screen view";
            @event.Screen = "wheel of fortune";

            Send(@event);
        }

        /// <summary>
        /// Maps each wheel slot to a label and an amount; both empty slots send the label "empty"
        /// with no amount, and an unknown reward returns without sending.
        /// </summary>
        public static void WheelReward(Wheel.Reward reward)
        {
            var @event = _factory.Create();

            @event.ID = "10.21";
            @event.Name = "wheel of fortune";

            @event.Category = "app reward";

            switch (reward)
            {
                case Wheel.Reward.Blender:
                    @event.Label = "Blender";
                    @event.ItemOperations = 1;
                    break;
                case Wheel.Reward.LifeX2:
                    @event.Label = "attempts";
                    @event.EventValue = 2;
                    break;
                // The doubled Turner counts 2 in ItemOperations, while LifeX2 counts 2 in
                // EventValue.
                case Wheel.Reward.TurnerX2:
                    @event.Label = "Turner";
                    @event.ItemOperations = 2;
                    break;
                case Wheel.Reward.Empty2:
                    @event.Label = "empty";
                    break;
                case Wheel.Reward.Pin:
                    @event.Label = "Pin";
                    @event.ItemOperations = 1;
                    break;
                case Wheel.Reward.Life:
                    @event.Label = "attempts";
                    @event.EventValue = 1;
                    break;
                case Wheel.Reward.Turner:
                    @event.Label = "Turner";
                    @event.ItemOperations = 1;
                    break;
                case Wheel.Reward.Empty1:
                    @event.Label = "empty";
                    break;
                default:
                    return;
            }

            @event.Screen = "wheel of fortune";

            Send(@event);
        }

        /// <summary>
        /// EventValue is always one spin; the coin cost the caller passes goes into CoinOperations.
        /// </summary>
        public static void WheelSpinPay(int eventCoinOperations)
        {
            var @event = _factory.Create();

            @event.ID = "10.22";
            @event.Name = "wheel of fortune";
            @event.Category = "purchase";

            @event.Label = "wheel spin";
            @event.EventValue = 1;
            @event.CoinOperations = eventCoinOperations;
            @event.Screen = "wheel of fortune";

            Send(@event);
        }

        public static void PaidAdShop(string pluginName)
        {
            var @event = _factory.Create();

            @event.ID = "10.23";
            @event.Name = "paid ad";
            @event.Category = "click";

            @event.Label = "start video";
            @event.Text1 = pluginName;
            @event.Screen = "coin store";

            Send(@event);
        }

        public static void PaidAdCoinReward(string pluginName, int coins)
        {
            var @event = _factory.Create();

            @event.ID = "10.24";
            @event.Name = "paid ad";
            @event.Category = "app reward";

            @event.Label = "get coins";
            @event.Text1 = pluginName;
            @event.CoinOperations = coins;
            @event.Screen = "coin store";

            Send(@event);
        }

        /// <summary>
        /// Screen is set only when the sender is a FreeButton or a DailyForVideoWindow; for any
        /// other sender, null included, it stays empty.
        /// </summary>
        public static void PaidAdStart(string pluginName, object sender)
        {
            var @event = _factory.Create();

            @event.ID = "10.25";
            @event.Name = "paid ad";
            @event.Category = "system";

            @event.Label = "start video";
            @event.Text1 = pluginName;

            if (sender is FreeButton)
            {
                @event.Screen = "coin store";
            }

            if (sender is UI.Windows.DailyForVideoWindow)
            {
                @event.Screen = "app daily bonus";
            }

            Send(@event);
        }

        /// <summary>
        /// Uses the same screen rule as PaidAdStart, with the result string as the label.
        /// </summary>
        public static void PaidAdFinish(string pluginName, object sender, string result)
        {
            var @event = _factory.Create();

            @event.ID = "10.26";
            @event.Name = "paid ad";
            @event.Category = "system";

            @event.Label = result;
            @event.Text1 = pluginName;

            if (sender is FreeButton)
            {
                @event.Screen = "coin store";
            }

            if (sender is UI.Windows.DailyForVideoWindow)
            {
                @event.Screen = "app daily bonus";
            }

            Send(@event);
        }

        public static void PaidAdDaily(string pluginName)
        {
            var @event = _factory.Create();

            @event.ID = "10.27";
            @event.Name = "paid ad";
            @event.Category = "click";

            @event.Text1 = pluginName;
            @event.Screen = "app daily bonus";

            Send(@event);
        }

        public static void PaidAdDailyReward(string pluginName)
        {
            var @event = _factory.Create();

            @event.ID = "10.28";
            @event.Name = "paid ad";
            @event.Category = "app reward";

            @event.Label = "extra app daily bonus";
            @event.EventValue = 1;
            @event.Text1 = pluginName;
            @event.Screen = "app daily bonus";

            Send(@event);
        }


        public static void StartGame()
        {
            var @event = _factory.Create();

            @event.ID = "2.2";
            @event.Name = "start game";
            @event.Category = "start game";
            @event.Screen = "level";

            // Same EventCount rule as ClickStartGame: games played in the current mode.
            var classic = _misc.ClassicPlayed;

            @event.EventCount = GameParameters.Mode == GameMode.Classic ? classic : _misc.GamesPlayed - classic;

            Send(@event);
        }

        public static void EndGame(string reason, int points, int moves)
        {
            var @event = _factory.Create();

            @event.ID = "2.3";
            @event.Name = "end game";
            @event.Category = "end game";
            @event.Screen = "level end";

            @event.Label = reason;
            @event.EventValue = points;

            @event.Value2 = moves;
            // Value3 reports the multiplier plus one, so a multiplier of 0 is sent as 1.
            @event.Value3 = GameParameters.Multiplier + 1;

            var classic = _misc.ClassicPlayed;
            @event.EventCount = GameParameters.Mode == GameMode.Classic ? classic : _misc.GamesPlayed - classic;

            Send(@event);
        }

        public static void ExitLevel(int points, int moves)
        {
            var @event = _factory.Create();

            @event.ID = "2.4";
            @event.Name = "view exit level screen";
            @event.Category = "screen view";
            @event.Screen = "level exit";

            @event.EventValue = points;
            @event.Value2 = moves;
            @event.Value3 = GameParameters.Multiplier + 1;

            var classic = _misc.ClassicPlayed;
            @event.EventCount = GameParameters.Mode == GameMode.Classic ? classic : _misc.GamesPlayed - classic;

            Send(@event);
        }

        public static void MoveStore(int moves)
        {
            var @event = _factory.Create();

            @event.ID = "3.1";
            @event.Name = "view move store";
            @event.Category = "screen view";
            @event.Label = "end moves";
            @event.Screen = "move store";

            @event.Value2 = moves;
            @event.Value3 = GameParameters.Multiplier + 1;

            Send(@event);
        }

        public static void GetExtraMoves(int movesCount, int price, int moves)
        {
            var @event = _factory.Create();

            @event.ID = "3.2";
            @event.Name = "get extra moves";
            @event.Category = "purchase";
            @event.Label = "end moves";
            @event.Screen = "move store";

            @event.EventValue = movesCount;
            // EventCount comes from the stored soft purchase count, not from a parameter, and the
            // price goes into CoinOperations.
            @event.EventCount = _purchases.SoftBuyCount;

            @event.CoinOperations = price;

            @event.Value2 = moves;
            @event.Value3 = GameParameters.Multiplier + 1;

            Send(@event);
        }

        /// <summary>
        /// The label is the booster enum's name; usedCount is taken from the caller, and
        /// ItemOperations is always 1.
        /// </summary>
        public static void UseItem(BoosterType booster, int usedCount, int moves)
        {
            var @event = _factory.Create();

            @event.ID = "4.1";
            @event.Name = "use item";
            @event.Category = "spend resource";
            @event.Label = booster.ToString();
            @event.Screen = "level";

            @event.EventCount = usedCount;

            @event.ItemOperations = 1;

            @event.Value2 = moves;
            @event.Value3 = GameParameters.Multiplier + 1;

            Send(@event);
        }

        public static void GetItem(BoosterType booster, int moves, int price)
        {
            var @event = _factory.Create();

            @event.ID = "4.2";
            @event.Name = "get item";
            @event.Category = "purchase";
            @event.Label = booster.ToString();

            @event.EventCount = _purchases.SoftBuyCount;
            @event.CoinOperations = price;
            // The item count is fixed at 5 whatever booster is bought.
            @event.ItemOperations = 5;

            @event.Value2 = moves;
            // Multiplier plus one only while the current room is "Game", otherwise 0; with a
            // multiplier of 0, an in-game purchase reports 1 and one outside the game 0.
            @event.Value3 = RoomManager.Current == "Game" ? GameParameters.Multiplier + 1 : 0;
            @event.Screen = "item store";

            Send(@event);
        }

        /// <summary>
        /// The price goes into EventValue and the needed price into Value6. Screen defaults to the
        /// coin store.
        /// </summary>
        public static void ClickBuy(string reason, int priceCents, int moves, int priceNeeded, string packetName)
        {
            var @event = _factory.Create();

            @event.ID = "6.1";
            @event.Name = "click buy";
            @event.Category = "transaction";
            @event.Label = reason;
            @event.EventValue = priceCents;

            @event.Value2 = moves;
            @event.Value3 = RoomManager.Current == "Game" ? GameParameters.Multiplier + 1 : 0;
            @event.Value6 = priceNeeded;

            @event.Text1 = packetName;
            @event.Text2 = "bank";
            @event.Screen = "coin store";

            // Only these three reasons move the screen; any other reason, null included, keeps the
            // coin store. SuccessfulTransaction and CanceledTransaction repeat this mapping, so a
            // new reason has to be added to all three.
            switch (reason)
            {
                case "get coins for attempts":
                    @event.Screen = "attempt store";
                    break;
                case "get coins for moves":
                    @event.Screen = "level";
                    break;
                case "get coins for item":
                    @event.Screen = "item store";
                    break;
            }

            Send(@event);
        }

        public static void AppActivate()
        {
            var @event = _factory.Create();

            @event.ID = "10.3";
            @event.Name = "app activate";
            @event.Category = "system";
            @event.Screen = "system";

            Send(@event);
        }

        public static void AppDeactivate()
        {
            var @event = _factory.Create();

            @event.ID = "10.4";
            @event.Name = "app deactivate";
            @event.Category = "system";
            @event.Screen = "system";

            Send(@event);
        }

        public static void Settings()
        {
            var @event = _factory.Create();

            @event.ID = "10.5";
            @event.Name = "settings";
            @event.Category = "navigation";
            @event.Screen = "settings";

            Send(@event);
        }

        public static void CloseApp()
        {
            var @event = _factory.Create();

            @event.ID = "10.6";
            @event.Name = "close app";
            @event.Category = "navigation";
            @event.Screen = "settings";

            Send(@event);
        }

        public static void AutoLogin(string label)
        {
            var @event = _factory.Create();

            @event.ID = "10.11";
            @event.Name = "auto login game services";
            @event.Category = "system";
            @event.Label = label;

            // EventValue is 1 when the player had not logged in to game services before and 0
            // otherwise.
            @event.EventValue = GPGS.Services.LoginedBefore ? 0 : 1;
            @event.Screen = "game services";

            Send(@event);
        }

        public static void ClickLogin(string label)
        {
            var @event = _factory.Create();

            @event.ID = "10.13";
            @event.Name = "click login game services";
            @event.Category = "system";
            @event.Label = label;

            @event.EventValue = GPGS.Services.LoginedBefore ? 0 : 1;
            @event.Screen = "game services";

            Send(@event);
        }


        /// <summary>
        /// EventCount is the stored transaction count, amount goes into CoinOperations and the
        /// order number into Text3; Value3 and Screen follow the same rules as ClickBuy.
        /// </summary>
        public static void SuccessfulTransaction(string reason, int price, int amount, int moves,
                                                 int priceNeeded, string packName, string orderNumber)
        {
            var @event = _factory.Create();

            @event.ID = "6.2";
            @event.Name = "successful transaction";
            @event.Category = "transaction";
            @event.Label = reason;
            @event.EventValue = price;
            @event.EventCount = _purchases.TransactionsCount;
            @event.CoinOperations = amount;

            @event.Value2 = moves;
            @event.Value3 = RoomManager.Current == "Game" ? GameParameters.Multiplier + 1 : 0;
            @event.Value6 = priceNeeded;

            @event.Text1 = packName;
            @event.Text2 = "bank";
            @event.Text3 = orderNumber;

            @event.Screen = "coin store";

            switch (reason)
            {
                case "get coins for attempts":
                    @event.Screen = "attempt store";
                    break;
                case "get coins for moves":
                    @event.Screen = "level";
                    break;
                case "get coins for item":
                    @event.Screen = "item store";
                    break;
            }

            Send(@event);
        }

        /// <summary>
        /// Same layout as ClickBuy with a different ID and name, and no amount or order number.
        /// </summary>
        public static void CanceledTransaction(string reason, int price, int moves, int priceNeeded, string packetName)
        {
            var @event = _factory.Create();

            @event.ID = "6.3";
            @event.Name = "canceled transaction";
            @event.Category = "transaction";
            @event.Label = reason;
            @event.EventValue = price;

            @event.Value2 = moves;
            @event.Value3 = RoomManager.Current == "Game" ? GameParameters.Multiplier + 1 : 0;
            @event.Value6 = priceNeeded;

            @event.Text1 = packetName;
            @event.Text2 = "bank";
            @event.Screen = "coin store";

            switch (reason)
            {
                case "get coins for attempts":
                    @event.Screen = "attempt store";
                    break;
                case "get coins for moves":
                    @event.Screen = "level";
                    break;
                case "get coins for item":
                    @event.Screen = "item store";
                    break;
            }

            Send(@event);
        }

        public static void RestoreAttempts(int amount, int price, int cooldown)
        {
            var @event = _factory.Create();

            @event.ID = "5.1";
            @event.Name = "restore attempt";
            @event.Category = "purchase";
            @event.EventValue = amount;
            // The cooldown is sent in Value2 and the price in CoinOperations; EventCount is the
            // stored soft purchase count.
            @event.EventCount = _purchases.SoftBuyCount;

            @event.CoinOperations = price;

            @event.Value2 = cooldown;
            @event.Screen = "attempt store";

            Send(@event);
        }

        public static void AchieveGameServices()
        {
            var @event = _factory.Create();

            @event.ID = "10.15";
            @event.Name = "achieve game services";
            @event.Category = "screen view";
            @event.Screen = "game services";

            Send(@event);
        }

        public static void Achievement(string name)
        {
            var @event = _factory.Create();

            @event.ID = "10.16";
            @event.Name = "achievements";
            @event.Category = "screen view";
            @event.Text1 = name;
            @event.Screen = "new achievement";

            Send(@event);
        }

        public static void ExitGameServices()
        {
            var @event = _factory.Create();

            @event.ID = "10.14";
            @event.Name = "click exit game services";
            @event.Category = "screen view";
            @event.Screen = "game services";

            Send(@event);
        }
        #endregion

        #endregion

        #region Private Methods

        public static void AppStart()
        {
            var @event = _factory.Create();

            @event.ID = "1.2";
            @event.Name = "appstart";
            @event.Category = "system";
            @event.Screen = "loading";

            Send(@event);
        }

        /// <summary>
        /// Builds the run event; only the constructor calls it.
        /// </summary>
        private static void Run()
        {
            var @event = _factory.Create();

            @event.ID = "1.1";
            @event.Name = "run";
            @event.Category = "system";
            @event.Screen = "loading";

            Send(@event);
        }

        /// <summary>
        /// Without a tracker the event is cached and nothing is sent. With one, the cached events
        /// are sent first in the order they were added and the list is cleared, so the current
        /// event always follows them.
        /// </summary>
        private static void Send([NotNull] Event @event)
        {
            if (_tracker == null)
            {
                UnityEngine.Debug.Log("Tracker null. Caching event");
                _needToSend.Add(@event);
                return;
            }

            if (_needToSend.Count > 0)
            {
                _needToSend.ForEach(x => _tracker.Send(x.ToJson()));
                _needToSend.Clear();
            }
            
            _tracker.Send(@event.ToJson());
        }
        #endregion
    }
}
