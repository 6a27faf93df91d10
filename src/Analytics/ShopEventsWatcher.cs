/*
 * Turns purchase start and end signals into analytics events. Initialize subscribes both handlers
 * and Dispose removes them. At start, the handler stores a pair of the bought item and the shop's
 * current reason item in the persisted purchase data, writes it, and clears the reason. At the
 * end, failures and coin packs look that pair up to pick a label and a needed price. Lives,
 * boosters and spins report their own events. The level amount comes from whichever optional
 * counter is bound, and the time counter wins when both are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using ValviNia.Signals;
using ValviNia.Counters;
using ValviNia.Game.Boosters;
using ValviNia.Game.Counters;
using ValviNia.Data;
using ValviNia.IAPs;
using ValviNia.UI.Windows.Shop;
using Mitaro.Obscuring;

namespace ValviNia.Analytics {
    public class ShopEventsWatcher : IInitializable, IDisposable {
        private readonly PurchaseStart _purchaseStart;
        private readonly PurchaseEnd _purchaseEnd;
        private readonly LivesCooldownCounter _cooldown;
        private readonly IShop _shop;
        private readonly CryptedDataHolder<PurchasesData> _data;
        /// <summary>
        /// Left null when the container binds no counter; set by Construct, not by the constructor.
        /// </summary>
        private MovesCounter _movesCounter;
        private TimeCounter _timeCounter;

        public ShopEventsWatcher(PurchaseStart purchaseStart, PurchaseEnd purchaseEnd, IShop shop,
            LivesCooldownCounter cooldown, CryptedDataHolder<PurchasesData> data) {
            _purchaseStart = purchaseStart;
            _purchaseEnd = purchaseEnd;
            _shop = shop;
            _cooldown = cooldown;
            _data = data;
        }

        public void Initialize()
        {
            _purchaseStart.Listen(OnPurchaseStart);
            _purchaseEnd.Listen(OnPurchaseEnd);
        }

        public void Dispose()
        {
            _purchaseStart.Unlisten(OnPurchaseStart);
            _purchaseEnd.Unlisten(OnPurchaseEnd);
        }

        /// <summary>
        /// Zenject calls this after construction; InjectOptional passes null for an unbound
        /// counter, which every report checks before reading.
        /// </summary>
        [Inject]
        private void Construct([InjectOptional] MovesCounter movesCounter, [InjectOptional] TimeCounter timeCounter) {
            _timeCounter = timeCounter;
            _movesCounter = movesCounter;
        }

        /// <summary>
        /// Reports a cancelled purchase and consumes its stored reason, since AdjustLabelAndPrice
        /// runs with clearing on. The item price is multiplied by 100 and cast to int, so a price
        /// of 2.5 is sent as 250.
        /// </summary>
        private void ReportTransactionFail(PurchaseItem item) {
            var levelAmount = 0;
            if (_movesCounter != null)
                levelAmount = _movesCounter.MovesTotal;
            // Runs after the moves check, so a bound time counter overrides the moves total.
            if (_timeCounter != null)
                levelAmount = _timeCounter.TotalTime;
            AdjustLabelAndPrice(item, out var priceNeeded, out var label);
            Events.CanceledTransaction(label, (int) (_shop.GetPrice(item) * 100), levelAmount, priceNeeded,
                item.ToString());
        }

        private void ReportTransactionSuccess(PurchaseItem item, string id) {
            var levelAmount = 0;
            if (_movesCounter != null)
                levelAmount = _movesCounter.MovesTotal;
            if (_timeCounter != null)
                levelAmount = _timeCounter.TotalTime;
            var coins = 0;
            // Items outside these four packs report 0 coins.
            switch (item) {
                case PurchaseItem.Coins400:
                    coins = 400;
                    break;
                case PurchaseItem.Coins1000:
                    coins = 1000;
                    break;
                case PurchaseItem.Coins5000:
                    coins = 5000;
                    break;
                case PurchaseItem.Coins10000:
                    coins = 10000;
                    break;
            }

            AdjustLabelAndPrice(item, out var priceNeeded, out var label);
            Events.SuccessfulTransaction(label, (int) (_shop.GetPrice(item) * 100), coins, levelAmount,
                priceNeeded, item.ToString(), id);
        }

        private void ReportLives(PurchaseItem item) {
            var lives = 0;
            switch (item) {
                case PurchaseItem.Life5:
                    lives = 5;
                    break;
                case PurchaseItem.Life10:
                    lives = 10;
                    break;
                case PurchaseItem.Life50:
                    lives = 50;
                    break;
            }

            // Unlike the coin events, the price here is cast without scaling by 100, and the
            // cooldown amount is truncated to int.
            Events.RestoreAttempts(lives, (int) _shop.GetPrice(item), (int) _cooldown.Amount);
        }

        private void ReportBooster(PurchaseItem purchaseItem) {
            var levelAmount = 0;
            if (_movesCounter != null)
                levelAmount = _movesCounter.MovesTotal;
            if (_timeCounter != null)
                levelAmount = _timeCounter.TotalTime;
            // Enum.Parse needs a BoosterType member spelled exactly like the PurchaseItem name and
            // throws ArgumentException otherwise; only Pin, Blender and Turner reach here.
            Events.GetItem((BoosterType) Enum.Parse(typeof(BoosterType), purchaseItem.ToString()),
                levelAmount,
                (int) _shop.GetPrice(purchaseItem));
        }

        private void ReportTransaction(PurchaseItem item) {
            var levelAmount = 0;
            if (_movesCounter != null)
                levelAmount = _movesCounter.MovesTotal;
            if (_timeCounter != null)
                levelAmount = _timeCounter.TotalTime;
            // Passes false so the reason pair survives until OnPurchaseEnd consumes it.
            AdjustLabelAndPrice(item, out var priceNeeded, out var label, false);
            Events.ClickBuy(label, (int) (_shop.GetPrice(item) * 100), levelAmount,
                priceNeeded, item.ToString());
        }

        /// <summary>
        /// Finds the first stored pair for the item and derives a label and the needed price from
        /// its reason. With no pair, the label stays "get coins" and the price stays 0. Clearing
        /// removes every pair for the item, including duplicates from repeated starts, but does not
        /// call Write.
        /// </summary>
        private void AdjustLabelAndPrice(PurchaseItem item, out int priceNeeded, out string label,
            bool clearReasons = true) {
            priceNeeded = 0;
            label = "get coins";
            // All is true for an empty list, so the method returns early with the defaults.
            if (_data.Data.ReasonsForAnalytics.All(x => x.Key != item))
                return;
            var reason = _data.Data.ReasonsForAnalytics.FirstOrDefault(x => x.Key == item).Value;
            if (clearReasons)
                _data.Data.ReasonsForAnalytics.RemoveAll(x => x.Key == item);
            switch (reason) {
                case PurchaseItem.Life5:
                case PurchaseItem.Life10:
                case PurchaseItem.Life50:
                    label = "get coins for attempts";
                    break;
                case PurchaseItem.Pin:
                case PurchaseItem.Blender:
                case PurchaseItem.Turner:
                    label = "get coins for item";
                    break;
                case PurchaseItem.Moves15:
                    label = "get coins for moves";
                    break;
                case PurchaseItem.Spin:
                    label = "get coins for wheel of fortune";
                    break;
            }

            // A None reason gives 0. A reason outside the switch keeps the plain label but is
            // still priced.
            priceNeeded = reason == PurchaseItem.None ? 0 : (int) _shop.GetPrice(reason);
        }

        /// <summary>
        /// A successful item not listed here, such as Moves15, produces no event.
        /// </summary>
        private void OnPurchaseEnd(bool success, PurchaseItem purchaseItem, string id)
        {
            if (!success) {
                ReportTransactionFail(purchaseItem);
                return;
            }
            switch (purchaseItem) {
                case PurchaseItem.Life5:
                case PurchaseItem.Life10:
                case PurchaseItem.Life50:
                    ReportLives(purchaseItem);
                    break;
                case PurchaseItem.Pin:
                case PurchaseItem.Blender:
                case PurchaseItem.Turner:
                    ReportBooster(purchaseItem);
                    break;
                case PurchaseItem.Coins400:
                case PurchaseItem.Coins1000:
                case PurchaseItem.Coins5000:
                case PurchaseItem.Coins10000:
                    ReportTransactionSuccess(purchaseItem, id);
                    break;
                case PurchaseItem.Spin:
                    Events.WheelSpinPay((int) _shop.GetPrice(PurchaseItem.Spin));
                    break;
            }
        }

        private void OnPurchaseStart(PurchaseItem item)
        {
            // Reason is captured here because the next lines reset it, so a later purchase opened
            // without a reason records None.
            _data.Data.ReasonsForAnalytics.Add(new KeyValuePair<PurchaseItem,PurchaseItem>(item, ShopWindow.Reason));
            _data.Write();
            ShopWindow.Reason = PurchaseItem.None;
            switch (item) {
                case PurchaseItem.Coins400:
                case PurchaseItem.Coins1000:
                case PurchaseItem.Coins5000:
                case PurchaseItem.Coins10000:
                    ReportTransaction(item);
                    break;
            }
        }
    }
}
