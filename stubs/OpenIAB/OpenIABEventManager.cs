// Stands in for OpenIAB's OpenIABEventManager: the SDK's static billing events, raised on the frame
// after the call that caused them (Host.BeforeUpdate); Host.Reset drops the pending ones.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
    public static class OpenIABEventManager
    {
        /// <summary>
        /// Only five of these events are ever raised in this stub: billing supported, inventory
        /// found, purchase succeeded or failed, and consume succeeded. The not-supported, failure
        /// and restore events never fire here, where the real SDK raises them from store callbacks.
        /// </summary>
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<int, string> purchaseFailedEvent;
        public static event Action<Purchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;
        public static event Action<string> transactionRestoredEvent;
        public static event Action restoreSucceededEvent;
        public static event Action<string> restoreFailedEvent;

        private static readonly Queue<Action> Pending = new Queue<Action>();

        static OpenIABEventManager()
        {
            Host.Resetting += Pending.Clear;
            Host.BeforeUpdate += () =>
            {
                for (var count = Pending.Count; count > 0; count--)
                    Pending.Dequeue()();
            };
        }

        internal static void BillingSupported() => Pending.Enqueue(() => billingSupportedEvent?.Invoke());
        internal static void QueryInventorySucceeded(Inventory inventory) => Pending.Enqueue(() => queryInventorySucceededEvent?.Invoke(inventory));
        internal static void PurchaseSucceeded(Purchase purchase) => Pending.Enqueue(() => purchaseSucceededEvent?.Invoke(purchase));
        internal static void PurchaseFailed(int code, string error) => Pending.Enqueue(() => purchaseFailedEvent?.Invoke(code, error));
        internal static void ConsumePurchaseSucceeded(Purchase purchase) => Pending.Enqueue(() => consumePurchaseSucceededEvent?.Invoke(purchase));
    }
}
