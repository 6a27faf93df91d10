/*
 * Hub for Google Play Games. It shows a login or logout message, shows the login button only when
 * signed out, and dims and disables the achievements and leaderboards buttons until the player is
 * authenticated. Logging in re-runs UpdateView once the attempt finishes, whatever the result.
 * Both Google screens report back to AfterGoogleGUIClose, which closes this window only when the
 * status is NotAuthorized.
 */
using ValviNia.Achievements;
using ValviNia.GPGS;
using ValviNia.Languages;
using ValviNia.SoundFX;
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using ValviNia.Analytics;
using ValviNia.Extensions;

namespace ValviNia.UI.Windows
{
	public class GameCenterWindow : Window
	{
		[SerializeField] private Button _loginButton;

		[SerializeField] private Button _achievementButton;

		[SerializeField] private Button _leaderboardsButton;

		[SerializeField] private LocalizedText _message;

		public override void Init(Parameters parameters = null)
		{
			UpdateView();
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			_loginButton.onClick.AddListener(OnLoginClick);
			_achievementButton.onClick.AddListener(OnAchievementsClick);
			_leaderboardsButton.onClick.AddListener(OnLeaderboardsClick);
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			_loginButton.onClick.RemoveAllListeners();
			_achievementButton.onClick.RemoveAllListeners();
			_leaderboardsButton.onClick.RemoveAllListeners();
		}

		private void OnLeaderboardsClick()
		{
			// Opens the leaderboard screen on its weekly time span.
			PlayGamesPlatform.Instance.ShowLeaderboardUI(
				"YOUR_LEADERBOARD_ID", LeaderboardTimeSpan.Weekly, AfterGoogleGUIClose);
		}

		private void UpdateView()
		{
			var auth = Services.Auth;
			
			// The message and every button state below are taken from the single Services.Auth
			// value.
			_message.Item = auth
				? LocalizationItem.MessageGameServicesLogout
				: LocalizationItem.MessageGameServicesLogin;
			_message.UpdateText();
			
			_loginButton.gameObject.SetActive(!auth);
			
			EnableButton(_achievementButton, auth);
			EnableButton(_leaderboardsButton, auth);
		}

		

		/// <summary>
		/// Besides setting interactable, this sets every child graphic to alpha 0.5 when disabled
		/// and 1 when enabled, so the button looks inactive.
		/// </summary>
		private void EnableButton(Button button, bool auth)
		{
			button.interactable = auth;

			foreach (var graphic in button.GetComponentsInChildren<Graphic>())
			{
				graphic.SetAlpha(auth ? 1.0f : 0.5f);
			}
		}

		private void OnAchievementsClick()
		{
			Events.AchieveGameServices();
			PlayGamesPlatform.Instance.ShowAchievementsUI(AfterGoogleGUIClose);
		}

		private void AfterGoogleGUIClose(UIStatus status)
		{
			// Any status other than NotAuthorized leaves this window open.
			if(status != UIStatus.NotAuthorized) return;
			
			Events.ExitGameServices();

			Close(false);
		}
		
		private void OnLoginClick()
		{
			// UpdateView runs whether or not authentication succeeds.
			Services.Authenticate(success => UpdateView(), false);
		}
	}
}
