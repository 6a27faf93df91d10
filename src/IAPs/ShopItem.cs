/*
 * One purchasable product read from JSON. Its id is used as the store SKU, and its default price
 * and currency serve as fallbacks. The type string must name a PurchaseItem member, or Enum.Parse
 * throws.
 */
using System;
using OnePF;

namespace ValviNia.IAPs
{
	public class ShopItem
	{
		public PurchaseItem Type;
		public string Id;
		public string DefaultPrice;
		public string DefaultCurrencyCode;
		public double DefaultPriceValue;
		
		public ShopItem(JSON jsonObject)
		{
			Type = (PurchaseItem)Enum.Parse(typeof(PurchaseItem), jsonObject.ToString("type"));
			Id = jsonObject.ToString("id");
			DefaultPrice = jsonObject.ToString("default_price");
			DefaultPriceValue = jsonObject.ToFloat("default_price_value");
			DefaultCurrencyCode = jsonObject.ToString("default_currency_code");
		}
	}
}
