/*
 * Sets a place number and widens its RectTransform to fit. The width is the text's preferred
 * width, raised to at least 60, plus 37.19; the height is left unchanged.
 */
using TMPro;
using UnityEngine;

namespace ValviNia.UI.Windows.Leaderboards
{
	public class LeaderboardPlaceLabel : MonoBehaviour
	{
		private const float MIN_WIDTH = 60.0f;
		
		private const float ADDITIONAL_WIDTH = 37.19f;
		
		[SerializeField] private TextMeshProUGUI _text;

		public void Set(int place)
		{
			_text.text = place.ToString();
			UpdateSizes();
		}

		private void UpdateSizes()
		{
			var rect = transform as RectTransform;
			if (rect == null)
			{
				return;
			}
			
			// A preferred width of 25 gives 60 + 37.19 = 97.19. A preferred width of 80 gives 80 +
			// 37.19 = 117.19.
			rect.sizeDelta = new Vector2((_text.preferredWidth < MIN_WIDTH ? MIN_WIDTH : _text.preferredWidth) + ADDITIONAL_WIDTH, rect.sizeDelta.y);
		}
	}
}
