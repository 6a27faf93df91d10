/*
 * Clicking records the inspector-chosen mode and moves to the Game room.
 */
using ValviNia.Analytics;
using ValviNia.Game;
using ValviNia.Rooms;
using ValviNia.SoundFX;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.Menu
{
	/// <summary>
	/// Starts a level in its mode.
	/// </summary>
	public class PlayButton : MonoBehaviour
	{
		[SerializeField] private GameMode _mode;

		[Inject] private Button _button;

		private void OnEnable()
		{
			_button.onClick.AddListener(OnClick);
		}

		private void OnDisable()
		{
			_button.onClick.RemoveListener(OnClick);
		}

		private void OnClick()
		{
			Sounds.Play(Track.Name.PlayButton);

			// GameParameters is static, so the mode and the zeroed multiplier are already set
			// before RoomManager leaves for the Game room.
			GameParameters.Mode = _mode;
			GameParameters.Multiplier = 0;

			Events.ClickStartGame();
			RoomManager.GoTo("Game");
		}
	}
}
