using System.Globalization;
using ValviNia.IAPs;
using ValviNia.SoundFX;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.UI.Windows.Shop
{
	/// <summary>
	/// One shop row: shows the item's price and buys it through the shop.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class PurchaseButton : MonoBehaviour
	{
		[SerializeField] private PurchaseItem _item;
		[SerializeField] private TextMeshProUGUI _price;

		[Inject] private IShop _shop;

		private void Start()
		{
			GetComponent<Button>().onClick.AddListener(OnClick);
			_price.text = _shop.GetPrice(_item).ToString(CultureInfo.InvariantCulture);
		}

		private void OnClick()
		{
			Sounds.Play(Track.Name.PurchaseButton);
			_shop.Buy(_item);
		}
	}
}
