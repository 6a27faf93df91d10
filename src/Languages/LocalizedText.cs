using TMPro;
using UnityEngine;

namespace ValviNia.Languages
{
	/// <summary>
	/// Puts the text of Item into the TextMeshProUGUI beside it and keeps it in the current language.
	/// </summary>
	[RequireComponent(typeof(TextMeshProUGUI))]
	public class LocalizedText : MonoBehaviour
	{
		[SerializeField] private LocalizationItem _item;

		public LocalizationItem Item
		{
			get { return _item; }
			set { _item = value; }
		}

		public void UpdateText()
		{
			GetComponent<TextMeshProUGUI>().text = Localization.GetText(_item);
		}

		private void OnEnable()
		{
			UpdateText();
			Localization.LanguageChanged += UpdateText;
		}

		private void OnDisable()
		{
			Localization.LanguageChanged -= UpdateText;
		}
	}
}
