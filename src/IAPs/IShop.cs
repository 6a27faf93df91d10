namespace ValviNia.IAPs
{
	public interface IShop
	{
		/// <summary>
		/// Money for coin packs, coins for everything else.
		/// </summary>
		float GetPrice(PurchaseItem item);

		void Buy(PurchaseItem item);
	}
}
