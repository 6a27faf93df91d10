/*
 * Runs the daily bonus pick, where the player taps a closed card and gets a random reward. Each
 * DailyItem rolls a weighted reward, reveals the matching child under its rewards parent with a
 * DOTween animation, and raises OnClick only after the animation ends. DailyWindow subscribes to
 * every item while it is enabled, grants the reward, and then either closes or opens
 * DailyForVideoWindow. A successful video re-enables the unused items for one more pick, and
 * _videoShown stops the video from being offered a second time. The window always closes with the
 * stored _result, whatever value is passed to Close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValviNia.Ads;
using ValviNia.Ambient;
using ValviNia.Analytics;
using ValviNia.Data;
using ValviNia.Extensions;
using ValviNia.Languages;
using DG.Tweening;
using Mitaro.Obscuring;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.UI.Windows.Daily
{
	[RequireComponent(typeof(Button))]
	public class DailyItem : MonoBehaviour
	{
		[SerializeField] private Image _closedImage;
		[SerializeField] private Transform _rewardsParent;
		[SerializeField] private ParticleEffect _particles;

		[Inject] private Button _button;

		[Inject(Id = "Blocker")] private GameObject _blocker;

		private bool _used;

		public event Action<DailyBonus.Reward> OnClick;

		/// <summary>
		/// Weights add up to 1.0 and are read cumulatively by Roll. The position of a reward in
		/// this list is also the child index under _rewardsParent, so the children must follow the
		/// same order: FreeSpin, Points, Life, Blender.
		/// </summary>
		private List<KeyValuePair<DailyBonus.Reward, float>> _chances =
			new List<KeyValuePair<DailyBonus.Reward, float>>
			{
				new KeyValuePair<DailyBonus.Reward, float>(DailyBonus.Reward.FreeSpin, 0.1f),
				new KeyValuePair<DailyBonus.Reward, float>(DailyBonus.Reward.Points, 0.3f),
				new KeyValuePair<DailyBonus.Reward, float>(DailyBonus.Reward.Life, 0.3f),
				new KeyValuePair<DailyBonus.Reward, float>(DailyBonus.Reward.Blender, 0.3f)
			};

		public void SetActive(bool active)
		{
			// Once an item has been picked, _used keeps it disabled even when the window
			// re-activates all items after a video.
			_button.enabled = active && !_used;
		}

		private void OnEnable()
		{
			_button.onClick.AddListener(OnButtonClick);
		}

		private void OnDisable()
		{
			_button.onClick.RemoveAllListeners();
		}

		private void OnButtonClick()
		{
			_blocker.SetActive(true);

			var reward = Roll();

			_used = true;

			// This maps the rolled reward to its position in _chances. A reward that is not in the
			// list leaves the index at 0, so the first child is revealed.
			var index = 0;
			for (var i = 0; i < _chances.Count; i++)
			{
				if (_chances[i].Key != reward)
				{
					continue;
				}
				
				index = i;
				break;
			}

			var child = _rewardsParent.GetChild(index);
			var graphics = child.GetComponentsInChildren<Graphic>();

			child.gameObject.SetActive(true);

			_particles.Play();

			var sequence = DOTween.Sequence()
				.Append(_closedImage.DOFade(0, 0.5f))
				.Join(_closedImage.transform.DOScale(1.5f, 0.5f));

			foreach (var graphic in graphics)
			{
				// From() animates each graphic from alpha 0 up to its current alpha, so the
				// revealed reward fades in while the closed image fades out.
				sequence.Join(graphic.DOFade(0, 0.35f).From());
			}

			// Two yoyo loops scale the child from 1 up to 1.5 and back to 1, taking 0.7s in total.
			sequence.Join(child.SetScale(1).DOScale(1.5f, 0.35f).SetLoops(2, LoopType.Yoyo))
			.AppendInterval(0.5f)
			.AppendCallback(() =>
			{
				if (OnClick != null)
				{
					OnClick(reward);
				}
			});
		}

		/// <summary>
		/// Hides every reward child at start, so only the rolled one is shown later.
		/// </summary>
		private void Start()
		{
			foreach (Transform child in _rewardsParent)
			{
				child.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Walks the running total of the weights and returns the first reward whose total reaches
		/// rand. For example, rand 0.05 gives FreeSpin at total 0.1. Rand 0.35 passes 0.1 and stops
		/// at total 0.4, giving Points.
		/// </summary>
		private DailyBonus.Reward Roll()
		{
			var rand = UnityEngine.Random.Range(0.0f, 1.0f);
			
			var total = 0.0f;
			foreach (var chance in _chances)
			{
				total += chance.Value;

				if (rand > total)
				{
					continue;
				}
				
				return chance.Key;
			}

			return DailyBonus.Reward.Error;
		}
	}
	
	public class DailyWindow : Window
	{
		[Inject] private CryptedDataHolder<ProgressData> _progress;

		[Inject] private Popup _popup;

		private DailyItem[] _items;

		private bool _videoShown;

		private bool _result;

		public override void Init(Parameters parameters = null)
		{
			// Init only reports the analytics event; the items are set up in Awake.
			Events.DailyWindow();
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			foreach (var item in _items)
			{
				item.OnClick += OnItemClick;
			}
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			
			foreach (var dailyItem in _items)
			{
				dailyItem.OnClick -= OnItemClick;
			}
		}

		protected override void Close(bool accept)
		{
			base.Close(_result);
		}

		private void Awake()
		{
			// Awake runs before OnEnable, so _items is filled before OnEnable subscribes to it.
			_items = GetComponentsInChildren<DailyItem>();
		}

		private void OnItemClick(DailyBonus.Reward reward)
		{
			// An Error roll returns at once, so the items are not disabled and the window stays
			// open.
			if (reward == DailyBonus.Reward.Error)
			{
				Debug.Log("ACHTUNG! Error!");
				
				return;
			}
			
			// Disables every item so only one card can be picked per round.
			foreach (var item in _items)
			{
				item.SetActive(false);
			}

			GiveReward(reward);

			_result = true;

			// Closes straight away when the single video offer has already been used or no video
			// ad is ready.
			if (_videoShown || !VideoAds.Ready)
			{
				Debug.Log("Video not ready");

				Close(_result);
				
				return;
			}

			// A successful video re-enables all items, but SetActive keeps the card that was
			// already picked disabled.
			WindowsManager.Open<DailyForVideoWindow>(null)
				.OnClose(success =>
				{
					if (success)
					{
						_videoShown = true;

						foreach (var item in _items)
						{
							item.SetActive(true);
						}
					}
					else
					{
						// When the video is declined or fails, the window closes at once with the
						// reward already granted.
						CloseImmediate(_result);
					}
				});
		}

		private void GiveReward(DailyBonus.Reward reward)
		{
			Events.DailyBonus(reward);

			switch (reward)
			{
				case DailyBonus.Reward.Points:
					// Points are added and written to progress right away. The other rewards are
					// granted through Resource instead.
					_progress.Data.Points += 200;
					_popup.SetText(Localization.GetText(LocalizationItem.Message200Points))
						.Show();
					_progress.Write();
					
					break;
				case DailyBonus.Reward.Life:
				case DailyBonus.Reward.Blender:
				case DailyBonus.Reward.FreeSpin:
					// This cast relies on the numeric values of these three rewards matching the
					// corresponding Resource.Type values.
					var type = (Resource.Type) reward;
					Resource.ShowView(type, 1, () =>
					{
						// The resource model is added only in the callback passed to ShowView, not
						// at the moment the reward is granted.
						Resource.AddModel(type, 1);
					});
					
					break;
				default:
					// Error is filtered out in OnItemClick, so only an unlisted reward value would
					// reach this throw.
					throw new ArgumentOutOfRangeException("reward", reward, null);
			}
		}
	}
}
