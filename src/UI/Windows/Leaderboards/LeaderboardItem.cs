/*
 * Fills one leaderboard row with name, score, place and background. Places 1 to 3 show a medal
 * sprite instead of the number label. Places 4 and above show the number through
 * LeaderboardPlaceLabel.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ValviNia.UI.Windows.Leaderboards
{
	public class LeaderboardItem : MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI _name;
		
		[SerializeField] private TextMeshProUGUI _score;

		[SerializeField] private LeaderboardPlaceLabel _place;

		[SerializeField] private Image _background;
		
		[SerializeField] private Image _medal;

		[SerializeField] private Sprite[] _backgrounds;
		
		[SerializeField] private Sprite[] _medals;

		public void Initialize(string userName, long score, int place, int back)
		{
			SetPlace(place);
			_name.text = userName;
			_score.text = score.ToString();

			// A back index past the end of _backgrounds keeps the prefab's background sprite.
			if (back < _backgrounds.Length)
			{
				_background.sprite = _backgrounds[back];
			}
		}

		private void SetPlace(int place)
		{
			if (place >= 4)
			{
				_place.Set(place);
				
				return;
			}

			// For a place below 4 the medal is taken from _medals[place - 1], so the place must be
			// at least 1. For example, place 2 shows _medals[1].
			_place.gameObject.SetActive(false);
			_medal.gameObject.SetActive(true);
			_medal.sprite = _medals[place - 1];
		}
	}
}
