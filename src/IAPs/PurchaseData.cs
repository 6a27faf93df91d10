/*
 * Plain record of one purchase; the billing wrapper fills its identifiers after a successful
 * consume.
 */
namespace ValviNia.IAPs
{
	public class PurchaseData
	{
		public PurchaseItem Type;
		public string CurrencyCode;
		public int PriceInMicros;
		public string TransactionID;
		public string Sku;
		public string Token;
		public bool Valid;

		public void ReadDataFromJson(string json)
		{
		}
	}
}
