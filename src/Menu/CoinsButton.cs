/*
 * Adds a shop-opening click to the inherited counter view. The listener follows the view's own
 * enable and disable, so it is added once per enable.
 */
using ValviNia.Counters.Views;
using ValviNia.IAPs;
using ValviNia.UI.Windows;
using ValviNia.UI.Windows.Shop;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.Menu
{
	/// <summary>
	/// Shows the coins and opens the shop's coins page.
	/// </summary>
	public class CoinsButton : CounterView
	{
		[Inject] private Button _button;

		protected override void OnEnable()
		{
			base.OnEnable();

			_button.onClick.AddListener(OnClick);
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			_button.onClick.RemoveListener(OnClick);
		}

		private void OnClick()
		{
			// Passing None means ShopWindow.Reason becomes None, because the shop was not opened
			// for any item.
			WindowsManager.Open<ShopWindow>(new ShopWindow.Parameters(ShopPageName.Coins, PurchaseItem.None));
		}
	}
}
