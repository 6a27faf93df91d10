using ValviNia.IAPs;
using ValviNia.SoundFX;
using UnityEngine;
using UnityEngine.UI;

namespace ValviNia.UI.Windows.Shop
{
	public enum ShopPageName
	{
		Coins,
		Boosters,
		Lives
	}

	/// <summary>
	/// Pages of PurchaseButtons, one per ShopPageName, chosen by the tabs. Reason keeps the item the
	/// shop was opened for until the next purchase starts.
	/// </summary>
	public class ShopWindow : Window
	{
		public class Parameters : Window.Parameters
		{
			public ShopPageName Page;
			public PurchaseItem Item;

			public Parameters(ShopPageName page, PurchaseItem item)
			{
				Page = page;
				Item = item;
			}
		}

		public static PurchaseItem Reason;

		// Both are indexed by ShopPageName.
		[SerializeField] private GameObject[] _pages;
		[SerializeField] private Button[] _tabs;

		public override void Init(Window.Parameters parameters = null)
		{
			var param = parameters as Parameters;

			Reason = param != null ? param.Item : PurchaseItem.None;

			SelectPage(param != null ? param.Page : ShopPageName.Coins);
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			for (var i = 0; i < _tabs.Length; i++)
			{
				var page = (ShopPageName) i;
				_tabs[i].onClick.AddListener(() =>
				{
					Sounds.Play(Track.Name.ShopScroll);
					SelectPage(page);
				});
			}
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			foreach (var tab in _tabs)
			{
				tab.onClick.RemoveAllListeners();
			}
		}

		private void SelectPage(ShopPageName page)
		{
			for (var i = 0; i < _pages.Length; i++)
			{
				_pages[i].SetActive(i == (int) page);
			}
		}
	}
}
