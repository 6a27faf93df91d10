/*
 * Shows the end-of-level results. Init compares this run's score with the stored top score for the
 * current game mode, sets up texts, animation and goblet, and sends analytics. Nothing is saved
 * until the accept button is pressed. Accepting adds the score to points, raises the mode's top
 * score if it was beaten, writes progress and starts closing. Close plays the close animation and
 * calls base.Close only when that Spine animation completes.
 */
using System.Globalization;
using ValviNia.Achievements;
using ValviNia.Analytics;
using ValviNia.Data;
using ValviNia.Extensions;
using ValviNia.Game;
using ValviNia.Game.Counters;
using ValviNia.Languages;
using ValviNia.SoundFX;
using Mitaro.Obscuring;
using DG.Tweening;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.UI.Windows
{
	public class FinishLevelWindow : Window
	{
		/// <summary>
		/// Carries the reason the level ended. Without these parameters no end-game analytics event
		/// is sent.
		/// </summary>
		public class Parameters : Window.Parameters
		{
			public Reason Reason;
		}

		public enum Reason
		{
			Lose,
			Exit
		}

		[SerializeField] private SkeletonAnimation _granny;

		[SerializeField] private Button _acceptButton;

		[SerializeField] private TextMeshProUGUI _currentScore;

		[SerializeField] private TextMeshProUGUI _topScore;

		[SerializeField] private TextMeshProUGUI _message;

		[SerializeField] private GameObject _goblet;

		[SerializeField] private GameObject _topLedge;

		[SerializeField] private GameObject _topScorePart;

		[Inject] private CryptedDataHolder<ProgressData> _progress;

		[Inject] private ScoresCounter _scoresCounter;

		[InjectOptional] private TimeCounter _timeCounter;

		[InjectOptional] private MovesCounter _movesCounter;

		private bool _newTopScore;

		private int _score;

		public override void Init(Window.Parameters parameters = null)
		{
			// The Classic top score is cast to int, while the time-trial score is used as it is.
			var topScore = GameParameters.Mode == GameMode.Classic
				? (int) _progress.Data.ClassicTopScore
				: _progress.Data.TimeTrialTopScore;

			_topScore.text = topScore.ToString();

			_score = (int) _scoresCounter.Amount;

			// The comparison is strict, so a score equal to the top score does not count as a new
			// record.
			_newTopScore = _score > topScore;

			if (_newTopScore)
			{
				AchievementsManager.Unlock(Achievement.Kind.NewRecord);
			}

			_currentScore.text = _score.ToString(CultureInfo.InvariantCulture);

			// On a new record the old top score and its ledge are hidden and the goblet is shown
			// instead.
			_topScorePart.SetActive(!_newTopScore);
			_topLedge.SetActive(!_newTopScore);

			_granny.AnimationState.SetAnimation(0, _newTopScore
				? "WindowEndBestOpen"
				: "WindowEndNormalOpen", false);

			_goblet.SetActive(_newTopScore);

			ReportEvent(parameters);
			
			// The win sound and the recolouring below happen only for a new record.
			if (!_newTopScore)
			{
				return;
			}
			
			Sounds.Play(Track.Name.WinLevel);

			_message.color = _topScore.color;
			// The message takes the top score's colour first, and the current score then copies it
			// from the message.
			_currentScore.color = _message.color;
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			_acceptButton.onClick.AddListener(OnAcceptClick);
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			_acceptButton.onClick.RemoveAllListeners();
		}

		/// <summary>
		/// Ignores accept. Buttons shrink to zero, and base.Close waits for the close animation to
		/// complete.
		/// </summary>
		protected override void Close(bool accept)
		{
			foreach (var button in GetComponentsInChildren<Button>())
			{
				button.transform.DOScale(0, 0.3f);
			}

			_granny.AnimationState.SetAnimation(0, _newTopScore
				? "WindowEndBestClose"
				: "WindowEndNormalClose", false);

			// OnCloseAnimationComplete unsubscribes itself, so the base close runs once per close.
			_granny.AnimationState.Complete += OnCloseAnimationComplete;
		}

		private void ReportEvent(Window.Parameters parameters)
		{
			var param = parameters as Parameters;
			if (param == null)
			{
				return;
			}

			// Exit reports "exit". Lose reports "end moves" in Classic mode and "end time"
			// otherwise.
			var reason = param.Reason == Reason.Exit ? "exit" : string.Empty;
			if (string.IsNullOrEmpty(reason))
			{
				reason = GameParameters.Mode == GameMode.Classic ? "end moves" : "end time";
			}
			
			// Both counters are optional injections, so the one matching the current mode must be
			// bound: moves for Classic, time otherwise.
			Events.EndGame(reason,
				_score,
				GameParameters.Mode == GameMode.Classic ? _movesCounter.MovesTotal : _timeCounter.TotalTime);
		}

		private void OnAcceptClick()
		{
			// The full score is added to points whether or not it sets a record.
			_progress.Data.Points += _score;

			if (GameParameters.Mode == GameMode.Classic)
			{
				if (_progress.Data.ClassicTopScore < _score)
				{
					_progress.Data.ClassicTopScore = _score;
				}
			}
			else
			{
				if (_progress.Data.TimeTrialTopScore < _score)
				{
					_progress.Data.TimeTrialTopScore = _score;
				}
			}
			
			_progress.Write();

			Close(true);
		}

		private void OnCloseAnimationComplete(Spine.TrackEntry trackentry)
		{
			_granny.AnimationState.Complete -= OnCloseAnimationComplete;
			
			// Always closes as accepted, whatever was passed to Close.
			base.Close(true);
		}
	}
}
