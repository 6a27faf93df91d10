/*
 * Wraps the OpenIAB billing plugin. Initialize reads the products and stores from a Resources
 * JSON, maps each product id as its own SKU for the Google, Amazon and iOS stores, starts the
 * plugin and subscribes to its events. Once billing is reported supported, it queries inventory to
 * cache SKU details and consumes owned products. Prices and currencies come from that cache,
 * falling back to the JSON defaults. A purchase runs purchaseProduct, then consumeProduct on
 * success, and only a successful consume raises OnItemPurchaseSucceded. Dispose detaches the
 * handlers and unbinds the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OnePF;
using UnityEngine;
using Zenject;

namespace ValviNia.IAPs
{
	public class OpenIABWrapper : IInitializable, IDisposable
	{
		public event Action<PurchaseData> OnItemPurchaseSucceded;
		public event Action<bool, bool> OnQueryInventoryFinished;
		public event Action<PurchaseItem> OnItemPurchaseFailed;
		public event Action<string, Purchase, PurchaseItem> OnPurchaseConsumeFailed;

		/// <summary>
		/// _isInitInProcess is true from OpenIAB.init until the supported or not-supported
		/// callback. _isSupported gates purchases and inventory queries.
		/// </summary>
		private bool _isInitInProcess;
		private bool _isSupported;
		/// <summary>
		/// Set after the first mapping, so ReadJson and mapSku run once per instance even if
		/// TryInit runs again.
		/// </summary>
		private bool _skuMapped;
		private string[] _sku;
		/// <summary>
		/// The purchase and item in progress. The failure callbacks report these, because the
		/// plugin's failure events carry no item.
		/// </summary>
		private Purchase _currentPurchase;
		private PurchaseItem _currentItem;
		/// <summary>
		/// SKU details cached by product id. TryInit replaces this with an empty dictionary sized
		/// to the product count, and a successful inventory query fills it.
		/// </summary>
		private Dictionary<string, SkuDetails> _allItems = new Dictionary<string, SkuDetails>();
		private List<ItemStore> _stores = new List<ItemStore>();
		private List<ShopItem> _items = new List<ShopItem>();

		public void Initialize()
		{
			TryInit();

			OpenIABEventManager.billingSupportedEvent += OnBillingSupported;
			OpenIABEventManager.billingNotSupportedEvent += OnBillingNotSupported;
			OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
			OpenIABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
			OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceeded;
			OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailed;
			OpenIABEventManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceeded;
			OpenIABEventManager.consumePurchaseFailedEvent += OnConsumePurchaseFailed;

			OpenIABEventManager.transactionRestoredEvent += OnTransactionRestored;
			OpenIABEventManager.restoreSucceededEvent += OnRestoreSucceeded;
			OpenIABEventManager.restoreFailedEvent += OnRestoreFailed;
		}

		public void Dispose()
		{
			OpenIABEventManager.billingSupportedEvent -= OnBillingSupported;
			OpenIABEventManager.billingNotSupportedEvent -= OnBillingNotSupported;
			OpenIABEventManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
			OpenIABEventManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;
			OpenIABEventManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
			OpenIABEventManager.purchaseFailedEvent -= OnPurchaseFailed;
			OpenIABEventManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceeded;
			OpenIABEventManager.consumePurchaseFailedEvent -= OnConsumePurchaseFailed;

			OpenIABEventManager.transactionRestoredEvent -= OnTransactionRestored;
			OpenIABEventManager.restoreSucceededEvent -= OnRestoreSucceeded;
			OpenIABEventManager.restoreFailedEvent -= OnRestoreFailed;

			// Releases the plugin's billing service after every handler is detached.
			OpenIAB.unbindService();
		}

		public void Purchase(PurchaseItem item)
		{
			// The call is silently ignored until billing is reported supported, and also for items
			// with no configured product.
			if (!_isSupported)
				return;

			var shopItem = _items.FirstOrDefault(i => i.Type == item);

			if (shopItem == null)
				return;

			_currentItem = item;

			// The product id doubles as its mapped SKU; the payload argument is passed empty.
			OpenIAB.purchaseProduct(shopItem.Id, string.Empty);
		}

		public float GetPrice(PurchaseItem type)
		{
			// -1 marks "no store price". Each matching product with cached details overwrites
			// value through TryParse.
			var value = -1f;
			if (_allItems == null)
				return value;

			foreach (var shopItem in _items)
            {
                
				if (shopItem.Type != type)
					continue;

				if (!_allItems.ContainsKey(shopItem.Id))
					continue;

				if (_allItems[shopItem.Id] == null)
					continue;
                    
                if (!float.TryParse(_allItems[shopItem.Id].PriceValue, out value))
                     Debug.LogError($"cannot parse price for item {shopItem.Id}, priceValue: {_allItems[shopItem.Id].PriceValue}");
            }
			// Any result within 0.1 of -1 counts as no store price and falls back to the JSON
			// default. With nothing cached, value stays -1, so a default of 0.99 is returned.
			return Math.Abs(value - (-1)) < 0.1f ? GetDefaultPrice(type) : value;
		}

		public string GetCurrency(PurchaseItem item)
		{
			string value = string.Empty;
			if (_allItems == null)
				return value;

			// Returns the currency code of the first matching product with cached details.
			// Otherwise value stays empty and the JSON default currency is used.
			foreach (var shopItem in _items)
			{
				if (shopItem.Type != item)
					continue;

				if (!_allItems.ContainsKey(shopItem.Id))
					continue;

				if (_allItems[shopItem.Id] != null)
					return _allItems[shopItem.Id].CurrencyCode;
			}

			return  string.IsNullOrEmpty(value) ? GetDefaultCurrency(item) : value;
		}

		/// <summary>
		/// Fallbacks from the configuration JSON; an unknown item gives 0 here and an empty string
		/// in GetDefaultCurrency.
		/// </summary>
		public float GetDefaultPrice(PurchaseItem item)
		{
			var shopItem = _items.FirstOrDefault(i => i.Type == item);
			return shopItem != null ? (float) shopItem.DefaultPriceValue : 0f;
		}

		public string GetDefaultCurrency(PurchaseItem item)
		{
			var shopItem = _items.FirstOrDefault(i => i.Type == item);
			return shopItem != null ? shopItem.DefaultCurrencyCode : string.Empty;
		}

		public string GetPriceString(PurchaseItem item)
		{
			// Two decimals in the current culture's format, so a price of 0.99 with USD gives
			// "0.99 USD".
			return GetPrice(item).ToString("0.00") + " " + GetCurrency(item);
		}

		private string GetDefaultPriceString(PurchaseItem item)
		{
			return GetDefaultPrice(item) + " " + GetDefaultCurrency(item);
		}

		private void OnRestoreFailed(string error)
		{
			Debug.Log("Transactions restore failed: " + error);
		}

		private void OnRestoreSucceeded()
		{
			Debug.Log("Transactions restored successfully");
		}

		private void OnTransactionRestored(string sku)
		{
			Debug.Log("Transaction restored: " + sku);
		}

		private void OnConsumePurchaseFailed(string error)
		{
			Debug.LogWarning("Consume purchase failed: " + error);
			// Reports the purchase stored by OnPurchaseSucceeded and the item stored by the last
			// Purchase call.
			FireOnPurchaseConsumeFailed(error, _currentPurchase, _currentItem);
		}

		private void FireOnPurchaseConsumeFailed(string serverResponce, Purchase purchase, PurchaseItem type)
		{
			if (OnPurchaseConsumeFailed != null)
				OnPurchaseConsumeFailed(serverResponce, purchase, type);
		}

		private void FireOnItemPurchaseSucceded(PurchaseData data)
		{
			if (OnItemPurchaseSucceded != null)
				OnItemPurchaseSucceded(data);
		}

		private void OnConsumePurchaseSucceeded(Purchase purchase)
		{
			Debug.Log("Consume purchase succeded: " + purchase.Sku);

			// Matches the consumed SKU to a configured product and raises the success event at
			// most once, for the first match. A SKU with no configured product raises nothing.
			foreach (var item in _items)
			{
				if (item.Id != purchase.Sku)
					continue;
			
				var data = GeneratePurchaseData(item, purchase);
				
				FireOnItemPurchaseSucceded(data);

				break;
			}
		}

		private PurchaseData GeneratePurchaseData(ShopItem shopItem, Purchase purchase)
		{
			// Only identifiers are copied, and the order id becomes TransactionID.
			return new PurchaseData
			{
				Type = shopItem.Type, 
				Sku = purchase.Sku, 
				Token = purchase.Token, 
				TransactionID = purchase.OrderId
			};
		}

		private void OnPurchaseFailed(int errorCode, string error)
		{
			Debug.LogWarning("Purchase failed: " + error);
			FireOnItemPurchaseFailed(_currentItem);
		}

		private void FireOnItemPurchaseFailed(PurchaseItem type)
		{
			if (OnItemPurchaseFailed != null)
				OnItemPurchaseFailed(type);
		}

		private void OnPurchaseSucceeded(Purchase purchase)
		{
			Debug.Log("Purchase success");
			// Stored so a consume failure can report it. Consuming right away is the only path to
			// the success event.
			_currentPurchase = purchase;
			OpenIAB.consumeProduct(purchase);
		}
		
		private void OnQueryInventoryFailed(string error)
		{
			Debug.LogWarning("Query inventory failed: " + error);
			FireOnQueryInventoryFinished(false, false);
		}

		private void OnQueryInventorySucceeded(Inventory inventory)
		{
			// A null inventory returns without raising OnQueryInventoryFinished.
			if (inventory == null)
			{
				Debug.Log("onQueryInventorySucceeded: inventory is null");
				return;
			}

			// Caches details for each configured SKU not yet cached. Null details are stored as
			// they come, and the price and currency lookups skip them.
			foreach (var s in _sku)
			{
				if (_allItems.ContainsKey(s))
					continue;
				_allItems.Add(s, inventory.GetSkuDetails(s));
			}
			// Each owned product is consumed, which leads to one success event per configured SKU
			// through OnConsumePurchaseSucceeded. The second event argument tells whether any
			// product was owned.
			var ownedSubscriptions = inventory.GetAllOwnedSkus();
			foreach (var sku in ownedSubscriptions)
			{
				OpenIAB.consumeProduct(inventory.GetPurchase(sku));
			}

			FireOnQueryInventoryFinished(true, ownedSubscriptions.Count > 0);
		}

		private void FireOnQueryInventoryFinished(bool result, bool atLeastOneHasBeenSentForCheck)
		{
			if (OnQueryInventoryFinished != null)
				OnQueryInventoryFinished(result, atLeastOneHasBeenSentForCheck);
		}

		private void OnBillingNotSupported(string error)
		{
			Debug.LogWarning("ShopController. Billing not supported: " + error);
			// TryInit is not run again, so purchases stay ignored and prices come from the JSON
			// defaults.
			_isSupported = false;
			_isInitInProcess = false;
		}

		private void OnBillingSupported()
		{
			Debug.Log("Billing supported");
			_isSupported = true;
			// The in-process flag must be cleared before QueryInventory, which only queries once
			// init is no longer in process.
			_isInitInProcess = false;
			QueryInventory();
		}

		private void TryInit()
		{
			if (!_skuMapped)
			{
				ReadJson();

				// Sized to the product count, so _sku lists every configured id in file order.
				_sku = new string[_items.Count];
				_allItems = new Dictionary<string, SkuDetails>(_items.Count);
				
				for (int i = 0; i < _items.Count; i++)
				{
					OpenIAB.mapSku(_items[i].Id, OpenIAB_Android.STORE_GOOGLE, _items[i].Id);
					OpenIAB.mapSku(_items[i].Id, OpenIAB_Android.STORE_AMAZON, _items[i].Id);
					OpenIAB.mapSku(_items[i].Id, OpenIAB_iOS.STORE, _items[i].Id);
					_sku[i] = _items[i].Id;
				}
				_skuMapped = true;
			}

            // Starts init at most once at a time, and not at all once billing is supported.
            if (_isInitInProcess || _isSupported)
                return;
            
			// Verification is requested for every store. Only Google entries in the JSON
			// contribute a public key; other store types are ignored here.
			var options = new Options
						{
							verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING, 
							storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT
                        };
            
             foreach(var store in _stores)
             {
                 switch (store.Store)
                 {
                     case ItemStore.Type.Google:
                     	options.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, store.PublicKey);
                        break;
                 }
             }

			OpenIAB.init(options);

			// Set once init is called; the supported and not-supported callbacks clear it.
			_isInitInProcess = true;
        }

		private void ReadJson()
		{
			_stores = new List<ItemStore>();
			_items = new List<ShopItem>();

			// The file must exist in Resources and hold a stores array of type and key entries and
			// an items array of the fields ShopItem reads.
			var json = Resources.Load<TextAsset>("Payment/OpenIabConfiguration").text;
			var jsonObj = new JSON(json);
			var items = jsonObj.ToArray<JSON>("stores");
			foreach (var item in items)
			{
				var store = new ItemStore();
				store.ReadFromJson(item);
				_stores.Add(store);
			}
			var productItems = jsonObj.ToArray<JSON>("items");
			foreach (var shopItem in productItems)
			{
				_items.Add(new ShopItem(shopItem));
			}
		}

		private void QueryInventory()
		{
			if (!_isSupported)
			{
				Debug.LogError("ShopController.LoadPrices: Payment system NOT SUPPORTED!");
				return;
			}

			// A query is sent only when init has finished and nothing is cached yet, so repeated
			// calls do not re-query.
			if (_isInitInProcess)
			{
				Debug.LogError("ShopController.LoadPrices: Init in process");
			}
			else if (_allItems.Count == 0)
			{
				OpenIAB.queryInventory(_sku);
			}
		}
	}
}
