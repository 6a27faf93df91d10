/*
 * Two purchase paths share the Goods table. Coin packs go to the billing wrapper and finish later
 * in its event handlers. Other items are paid for at once from the coin balance. Each successful
 * path bumps a counter in the encrypted purchase data and writes it before PurchaseEnd reports
 * success. Initialize must run before a billing purchase, or the wrapper's results reach no
 * handler.
 */
using System;
using System.Collections.Generic;
using Mitaro.Obscuring;
using ValviNia.Data;
using ValviNia.Signals;
using Zenject;

namespace ValviNia.IAPs
{
	/// <summary>
	/// Sells coin packs through billing and everything else for coins. Every purchase fires
	/// PurchaseStart, then PurchaseEnd with its result.
	/// </summary>
	public class OpenIABShop : IShop, IInitializable, IDisposable
	{
		/// <summary>
		/// Each entry holds the resource granted, the amount and the coin cost. Coin packs cost 0
		/// here because their price comes from billing. An item not in the table, such as None,
		/// makes any lookup throw KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<PurchaseItem, (Resource.Type Type, int Amount, int Coins)> Goods =
			new Dictionary<PurchaseItem, (Resource.Type, int, int)>
			{
				{PurchaseItem.Coins400, (Resource.Type.Coins, 400, 0)},
				{PurchaseItem.Coins1000, (Resource.Type.Coins, 1000, 0)},
				{PurchaseItem.Coins5000, (Resource.Type.Coins, 5000, 0)},
				{PurchaseItem.Coins10000, (Resource.Type.Coins, 10000, 0)},
				{PurchaseItem.Life5, (Resource.Type.Lives, 5, 300)},
				{PurchaseItem.Life10, (Resource.Type.Lives, 10, 550)},
				{PurchaseItem.Life50, (Resource.Type.Lives, 50, 2500)},
				{PurchaseItem.Pin, (Resource.Type.Pin, 1, 200)},
				{PurchaseItem.Blender, (Resource.Type.Blender, 1, 250)},
				{PurchaseItem.Turner, (Resource.Type.Turner, 1, 300)},
				{PurchaseItem.Moves15, (Resource.Type.Moves, 15, 250)},
				{PurchaseItem.Spin, (Resource.Type.Spin, 1, 100)}
			};

		private readonly OpenIABWrapper _wrapper;
		private readonly PurchaseStart _purchaseStart;
		private readonly PurchaseEnd _purchaseEnd;
		private readonly NeedCoins _needCoins;
		private readonly CryptedDataHolder<PurchasesData> _purchases;

		public OpenIABShop(OpenIABWrapper wrapper, PurchaseStart purchaseStart, PurchaseEnd purchaseEnd,
			NeedCoins needCoins, CryptedDataHolder<PurchasesData> purchases)
		{
			_wrapper = wrapper;
			_purchaseStart = purchaseStart;
			_purchaseEnd = purchaseEnd;
			_needCoins = needCoins;
			_purchases = purchases;
		}

		public void Initialize()
		{
			_wrapper.OnItemPurchaseSucceded += OnBillingSucceeded;
			_wrapper.OnItemPurchaseFailed += OnBillingFailed;
			_wrapper.OnPurchaseConsumeFailed += OnConsumeFailed;
		}

		public void Dispose()
		{
			_wrapper.OnItemPurchaseSucceded -= OnBillingSucceeded;
			_wrapper.OnItemPurchaseFailed -= OnBillingFailed;
			_wrapper.OnPurchaseConsumeFailed -= OnConsumeFailed;
		}

		public float GetPrice(PurchaseItem item)
		{
			// For example, Coins1000 shows the billing price, and Life10 shows 550.
			return IsCoinPack(item) ? _wrapper.GetPrice(item) : Goods[item].Coins;
		}

		public void Buy(PurchaseItem item)
		{
			// This fires before either path, so listeners see a start even for a purchase that
			// fails at once.
			_purchaseStart.Fire(item);

			if (IsCoinPack(item))
			{
				_wrapper.Purchase(item);
				return;
			}

			var price = Goods[item].Coins;
			// With 200 coins, Turner (300) is refused here, but Pin (200) passes, because only a
			// strictly smaller balance is refused.
			if (Resource.Get(Resource.Type.Coins) < price)
			{
				_needCoins.Fire(item);
				_purchaseEnd.Fire(false, item, string.Empty);
				return;
			}

			// The coins are taken and the goods granted before the counter is stored. The purchase
			// then ends with an empty transaction id.
			Resource.AddModel(Resource.Type.Coins, -price);
			Resource.AddModel(Goods[item].Type, Goods[item].Amount);
			_purchases.Data.SoftBuyCount++;
			_purchases.Write();
			_purchaseEnd.Fire(true, item, string.Empty);
		}

		/// <summary>
		/// Coin packs are exactly the items whose granted resource is coins.
		/// </summary>
		private static bool IsCoinPack(PurchaseItem item)
		{
			return Goods[item].Type == Resource.Type.Coins;
		}

		private void OnBillingSucceeded(PurchaseData data)
		{
			// Only coin packs are sent to billing, so the grant is coins equal to the pack's
			// Amount. The billing transaction id is passed on in PurchaseEnd.
			Resource.AddModel(Resource.Type.Coins, Goods[data.Type].Amount);
			_purchases.Data.TransactionsCount++;
			_purchases.Write();
			_purchaseEnd.Fire(true, data.Type, data.TransactionID);
		}

		private void OnBillingFailed(PurchaseItem item)
		{
			_purchaseEnd.Fire(false, item, string.Empty);
		}

		/// <summary>
		/// A failed consume is reported as a failed purchase. The error text and the purchase are
		/// not used.
		/// </summary>
		private void OnConsumeFailed(string error, OnePF.Purchase purchase, PurchaseItem item)
		{
			_purchaseEnd.Fire(false, item, string.Empty);
		}
	}
}
