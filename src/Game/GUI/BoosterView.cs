/*
 * Shows a booster counter button with locked, revealed and capped-amount states. A booster that is
 * unlocked but not yet marked WasUnlocked plays a one-time reveal on Start. After 1.5 s the lock
 * swaps to its open sprite and bounces, then an icon clone scales up and fades while the real icon
 * turns active. WasUnlocked is set at the end, so the reveal is not repeated. Clicks are ignored
 * while the Operator visualizes. Otherwise a locked booster shows a popup with its opening level,
 * an empty one opens the shop's booster page, and an available one runs a BoosterOperation, plays
 * its track and visualizes.
 */
using System.Globalization;
using ValviNia.Counters.Views;
using ValviNia.Extensions;
using ValviNia.Game.Boosters;
using ValviNia.Game.Operations;
using ValviNia.IAPs;
using ValviNia.Languages;
using ValviNia.SoundFX;
using ValviNia.UI.Windows;
using ValviNia.UI.Windows.Shop;
using DG.Tweening;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.Game.GUI
{
	public class BoosterView : CounterView
	{
		public SkeletonAnimation Animation;
		[SerializeField] private Sprite _openLockSprite;
		[SerializeField] private Image _image;
		[SerializeField] private Sprite _lockedSprite;
		[SerializeField] private GameObject _lock;
		[SerializeField] private GameObject _plus;
		public BoosterType Type;
		[Inject] private Operator _operator;
		[Inject] private Button _button;
		[SerializeField] private Track.Name _track = Track.Name.None;
		[Inject] private Popup _popup;
		public float ExecuteOnDelay = 0.5f;
		private Sprite _originalSprite;

		public IBooster Booster
		{
			get { return Counter as IBooster; }
		}

		protected override void Start()
		{
			base.Start();
			var wasUnlocked = Booster.WasUnlocked;
			var locked = Booster.Locked;
			// The icon is active only when the booster is unlocked and already revealed. A freshly
			// unlocked booster starts with the locked look so the reveal can switch it.
			UpdateState(!locked && wasUnlocked);
			if (locked)
				return;
			
			if (wasUnlocked)
				return;

			var clone = Instantiate(_image, _image.transform.parent).GetComponent<Image>();
			clone.transform.SetScale(1);
			clone.gameObject.SetActive(false);
			DOTween.Sequence()
				.AppendInterval(1.5f)
				.AppendCallback(() =>
				{
					_lock.transform.SetAsLastSibling();
					_lock.GetComponent<Image>().sprite = _openLockSprite;
				})
				.Join(_lock.transform.DOScaleY(1.2f, 0.2f).SetEase(Ease.InOutBack).SetLoops(2, LoopType.Yoyo))
				.AppendCallback(() =>
				{
					clone.gameObject.SetActive(true);
					UpdateState(true);
				}).Join(clone.transform.DOScale(1.5f, 1f))
				.Join(clone.DOFade(0, 1f))
				.AppendCallback(() =>
				{
					Destroy(clone.gameObject);
					Booster.WasUnlocked = true;	
				});
		}

		protected override void UpdateText()
		{
			// Amounts above 99 show 99 plus the _plus marker; for example, 150 shows "99" with
			// _plus on.
			var plus = Counter.Amount > 99;
			AmountText.text = (plus ? 99 : Counter.Amount).ToString(CultureInfo.InvariantCulture);
			_plus.SetActive(plus);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			_button.onClick.AddListener(OnButtonClick);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			// Clears every listener on the injected button, not only OnButtonClick.
			_button.onClick.RemoveAllListeners();
		}

		/// <summary>
		/// Awake runs before Start, so the original sprite is cached before UpdateState first swaps
		/// it.
		/// </summary>
		private void Awake()
		{
			_originalSprite = _image.sprite;
		}

		private void UpdateState(bool active)
		{
			_image.sprite = active ? _originalSprite : _lockedSprite;
			AmountText.transform.parent.gameObject.SetActive(active);
			_lock.SetActive(!active);
		}

		private void OnButtonClick()
		{
			if (_operator.Visualizing)
				return;

			if (Booster.Locked)
			{
				_popup.SetText(string.Format(Localization.GetText(LocalizationItem.MessageBoosterUnavailible),
					Booster.OpenLevel)).Show();
				return;
			}

			if (Counter.Amount <= 0)
			{
				WindowsManager.Open<ShopWindow>(new ShopWindow.Parameters(ShopPageName.Boosters, PurchaseItem.None));
				return;
			}

			_operator
				.GetFactory<BoosterOperation.Factory>()
				.Create(Booster)
				.UpdateModel();
			Sounds.Play(_track);
			_operator.VisualizeAll();
		}
	}
}
