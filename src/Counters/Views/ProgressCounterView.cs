/*
 * Animates a level progress bar from the last saved score up to the counter's current points, one
 * level at a time. Awake takes the shown level from the saved previous score, and Start draws the
 * bar at once. LateInitialize and each PointsChanged event call UpdateProgress, which saves the
 * points as the new previous score and then tweens the bar. The _updating flag allows only one
 * animation at a time, and a finished animation calls UpdateProgress again from where it stopped
 * until the bar reaches the points. On destroy, a popup is shown for each level the counter
 * reached past the one displayed.
 */
using ValviNia.Ambient;
using ValviNia.Data;
using ValviNia.Extensions;
using ValviNia.Menu;
using ValviNia.SoundFX;
using ValviNia.UI;
using DG.Tweening;
using Mitaro.Obscuring;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.Counters.Views
{
	public class ProgressCounterView : CounterView, ILateInitializable
	{
		#region Fields

		[SerializeField] private ProgressBar _progress = null;
		[SerializeField] private TextMeshProUGUI _levelText = null;
		[SerializeField] private RewardView _rewardIcon = null;
		[SerializeField] private ParticleEffect _effect = null;

		[Inject] private CryptedDataHolder<ProgressData> _dataHolder = null;
		[Inject] private Signals.ViewsStable _viewsStable = null;

		private Levels _levels;
		private TextPool _texts;
		private ProgressCounter _counter;
		/// <summary>
		/// Level whose span the bar shows; it can trail the counter's Level while animations are
		/// still queued.
		/// </summary>
		private int _currentLevel;
		/// <summary>
		/// True while a bar or level-up animation runs; calls made then only save the score.
		/// </summary>
		private bool _updating;

		#endregion

		#region Magic

		public void LateInitialize()
		{
			UpdateProgress(_counter.Data.PreviousScore);
		}

		protected override void Start()
		{
			_levelText.text = _currentLevel.ToString();
			_rewardIcon.Init(_currentLevel + 1);
			_progress.SetImmediate(Levels.LevelToPoints(_currentLevel), Levels.LevelToPoints(_currentLevel + 1), _dataHolder.Data.PreviousScore);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			_counter.Data.PointsChanged += OnDataChanged;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			_counter.Data.PointsChanged -= OnDataChanged;
		}
			
		#endregion

		#region Methods

		private void OnDataChanged(int points)
		{
			UpdateProgress(_counter.Data.PreviousScore);
		}

		[Inject]
		private void Construct(TextPool textsPool, Levels levels)
		{
			_levels = levels;
			_texts = textsPool;
		}

		private void Awake()
		{
			_counter = Counter as ProgressCounter;
			if (_counter != null)
			{
				// Uses the saved previous score rather than the current points, so the bar starts
				// where it last stopped.
				_currentLevel = Levels.PointsToLevel(_dataHolder.Data.PreviousScore);
			}
		}

		private void OnDestroy()
		{
			CryptedInt level = _counter.Data.Level;
			if (_currentLevel == level)
			{
				return;
			}

			// Shows a popup for every level above the displayed one up to the reached one; the
			// displayed level's popup was already shown.
			for (int i = _currentLevel + 1; i <= level; ++i)
			{
				ShowPopup(i);
			}
		}

		private void UpdateProgress(int from)
		{
			// The score is saved before the _updating check, so a call that is skipped still
			// records the points as seen.
			_dataHolder.Data.PreviousScore = _dataHolder.Data.Points;
			_dataHolder.Write();
			if (_updating)
			{
				return;
			}

			_updating = true;
			int min = Levels.LevelToPoints(_currentLevel);
			int max = Levels.LevelToPoints(_currentLevel + 1);
			int target = _counter.Data.Points;
			bool levelUp = false;
			// For example, at level 2 with LevelToPoints(3) = 300 and 450 points, the target is
			// clamped to 300 and the level becomes 3. The other 150 points are animated by the
			// call made after the level-up sequence.
			if (target >= max)
			{
				target = max;
				_currentLevel++;
				levelUp = true;
			}
			_progress.SetNewParams(min, max, from);
			if (target > from)
			{
				Sounds.PlayLoop(Track.Name.ProgressBar);
			}

			_progress.SetValue(target, () =>
			{
				Sounds.StopLoop();
				if (!levelUp)
				{
					_updating = false;
					// Points changed while the bar moved: it runs on from here to them.
					if (_counter.Data.Points != target) UpdateProgress(target);
					else _viewsStable.Fire();
					return;
				}

				// Copies the level into a local so the closures below keep this value after
				// _currentLevel moves on.
				int label = _currentLevel;
				TextMeshProUGUI levelClone = _texts.Spawn(_levelText);
				levelClone.text = label.ToString();
				// The clone starts at twice the label's size and fades in while it shrinks to 1.3
				// times.
				levelClone.fontSize = (int)(_levelText.fontSize * 2);
				_effect.Play();
				Sounds.Play(Track.Name.NewLevel);

				_progress.Refresh();
				_rewardIcon.Change(label + 1, () => ShowPopup(label));

				DOTween.Sequence()
					.Append(levelClone.DOFade(0, 0.4f).From())
					.Join(levelClone.DoFontSize((int)(_levelText.fontSize * 1.3f), 0.5f))
					.AppendCallback(() =>
					{
						_levelText.text = label.ToString();
						_texts.Despawn(levelClone);
					})
					.Append(_levelText.DoFontSize((int)(_levelText.fontSize * 1.3f), 0.15f).SetLoops(2, LoopType.Yoyo))
					.AppendCallback(() =>
					{
						_updating = false;
						// Goes on from the old maximum, which is the new level's minimum, toward
						// the remaining points.
						UpdateProgress(target); 
					});
			});
		}

		private void ShowPopup(int level)
		{
			KeyValuePair<Levels.Reward, int> reward = _levels[level];
			switch (reward.Key)
			{
				case Levels.Reward.Coins:
				case Levels.Reward.Lives:
				case Levels.Reward.Pin:
				case Levels.Reward.Blender:
				case Levels.Reward.Turner:
				case Levels.Reward.FreeSpin:
					Resource.ShowView((Resource.Type)reward.Key, reward.Value);
					break;
			}
		}

		#endregion
	}
}
