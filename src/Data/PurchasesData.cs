using System.Collections.Generic;
using Mitaro.Obscuring;
using ValviNia.IAPs;

namespace ValviNia.Data
{
	/// <summary>
	/// Purchase counters for analytics, and the reason kept for each purchase started.
	/// </summary>
	[PrefsData]
	public class PurchasesData : ICryptedPrefsData
	{
		#region Fields

		[PrefsField] public List<KeyValuePair<PurchaseItem, PurchaseItem>> ReasonsForAnalytics = new List<KeyValuePair<PurchaseItem, PurchaseItem>>();
		[PrefsField] public int SoftBuyCount;
		[PrefsField] public int TransactionsCount;

		#endregion
	}
}
