/*
 * The window never changes moves itself. Buy goes through IShop, and the result comes back on the
 * PurchaseEnd signal, which is heard only while the window is enabled. Only a successful Moves15
 * result closes it, with true. A failed purchase, such as too few coins, leaves it open.
 */
using System.Globalization;
using ValviNia.Analytics;
using ValviNia.Game.Counters;
using ValviNia.IAPs;
using ValviNia.Signals;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.UI.Windows
{
	/// <summary>
	/// Opened when the moves run out: buys more moves for coins through the shop and closes with
	/// whether they were bought.
	/// </summary>
	public class BuyMovesWindow : Window
	{
		[SerializeField] private Button _buyButton;
		[SerializeField] private Button _cancelButton;
		[SerializeField] private TextMeshProUGUI _price;

		[Inject] private IShop _shop;
		[Inject] private PurchaseEnd _purchaseEnd;
		[Inject] private MovesCounter _movesCounter;

		public override void Init(Parameters parameters = null)
		{
			// With OpenIABShop, Moves15 is not a coin pack, so this is its coin cost, shown as
			// 250.
			_price.text = _shop.GetPrice(PurchaseItem.Moves15).ToString(CultureInfo.InvariantCulture);

			Events.MoveStore(_movesCounter.MovesTotal);
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			_buyButton.onClick.AddListener(OnBuyClick);
			_cancelButton.onClick.AddListener(OnCloseClick);
			_purchaseEnd.Listen(OnPurchaseEnd);
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			// RemoveAllListeners drops every listener on these buttons, not only the two added in
			// OnEnable.
			_buyButton.onClick.RemoveAllListeners();
			_cancelButton.onClick.RemoveAllListeners();
			_purchaseEnd.Unlisten(OnPurchaseEnd);
		}

		private void OnBuyClick()
		{
			_shop.Buy(PurchaseItem.Moves15);
		}

		private void OnPurchaseEnd(bool success, PurchaseItem item, string id)
		{
			// Results for any other item are ignored.
			if (!success || item != PurchaseItem.Moves15) return;

			// The price is read again and cast to int for the event, so 250.0 is reported as 250.
			Events.GetExtraMoves(15, (int) _shop.GetPrice(item), _movesCounter.MovesTotal);

			Close(true);
		}
	}
}
