/*
 * A tab button that raises OnClick with the leaderboard type set in its Leaderboard field. It
 * listens to the button only while enabled.
 */
using System;
using ValviNia.GPGS;
using UnityEngine;
using UnityEngine.UI;

namespace ValviNia.UI.Windows.Leaderboards
{
	public class LeaderboardTab : MonoBehaviour
	{
		public event Action<ValviNia.GPGS.Leaderboards.Type> OnClick;
		
		[SerializeField] private Button _button;

		public ValviNia.GPGS.Leaderboards.Type Leaderboard;

		private void OnEnable()
		{
			_button.onClick.AddListener(OnButtonClick);
		}

		private void OnDisable()
		{
			// RemoveAllListeners clears every runtime listener on this button, not only this tab's
			// own handler.
			_button.onClick.RemoveAllListeners();
		}

		private void OnButtonClick()
		{
			if (OnClick != null)
			{
				OnClick(Leaderboard);
			}
		}
	}
}
