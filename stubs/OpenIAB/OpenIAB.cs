// Stands in for the OpenIAB billing SDK (OnePF): billing is supported, the inventory holds no price details
// (there is no store to know them from) and nothing owned, and every purchase fails as unpaid unless a test
// sets OpenIAB.Paid.
// Results arrive on the next frame, as the SDK's callbacks do.
using System;
using System.Collections.Generic;

namespace OnePF
{
    public static class OpenIAB
    {
        /// <summary>Test switch: when true purchases succeed. Host.Reset sets it back to false.</summary>
        public static bool Paid;

        private static int _orders;

        static OpenIAB()
        {
            UnityEngine.Host.Resetting += () => Paid = false;
        }

        public static void init(Options options)
        {
            OpenIABEventManager.BillingSupported();
        }

        public static void mapSku(string sku, string storeName, string storeSku)
        {
        }

        public static void queryInventory(string[] skus)
        {
            OpenIABEventManager.QueryInventorySucceeded(new Inventory());
        }

        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            if (Paid)
            {
                var purchase = new Purchase {Sku = sku, Token = "token-" + sku, OrderId = "order-" + ++_orders};
                OpenIABEventManager.PurchaseSucceeded(purchase);
            }
            else
            {
                OpenIABEventManager.PurchaseFailed(6, "Purchase not paid");
            }
        }

        public static void consumeProduct(Purchase purchase)
        {
            OpenIABEventManager.ConsumePurchaseSucceeded(purchase);
        }

        public static void unbindService()
        {
        }
    }

    public static class OpenIAB_Android
    {
        public static readonly string STORE_GOOGLE = "com.google.play";
        public static readonly string STORE_AMAZON = "com.amazon.apps";
    }

    public static class OpenIAB_iOS
    {
        public static readonly string STORE = "appstore";
    }

    public enum OptionsVerifyMode
    {
        VERIFY_EVERYTHING
    }

    public enum SearchStrategy
    {
        INSTALLER_THEN_BEST_FIT
    }

    public class Options
    {
        public OptionsVerifyMode verifyMode;
        public SearchStrategy storeSearchStrategy;
        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
    }

    public class Purchase
    {
        public string Sku { get; set; }
        public string Token { get; set; }
        public string OrderId { get; set; }
    }

    public class SkuDetails
    {
        public string PriceValue { get; set; }
        public string CurrencyCode { get; set; }
    }

    public class Inventory
    {
        public SkuDetails GetSkuDetails(string sku) => null;

        public List<string> GetAllOwnedSkus() => new List<string>();

        public Purchase GetPurchase(string sku) => null;
    }
}
