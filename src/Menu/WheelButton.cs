/*
 * Button that opens the Wheel room and shrinks to fit its text while the wheel is locked. Start
 * sets the first state. Each DataChanged event then plays a short pulse and reapplies the state;
 * the button listens for it only while enabled.
 */
using ValviNia.Data;
using ValviNia.Rooms;
using DG.Tweening;
using Mitaro.Obscuring;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.Menu
{
	[RequireComponent(typeof(Button))]
	public class WheelButton : LockingButton
	{
		[Inject]
		private CryptedDataHolder<WheelData> _wheel;

		private Vector2 _originalSize;

		protected override void OnClick()
		{
			RoomManager.GoTo("Wheel");
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			_wheel.Data.DataChanged -= OnDataChange;
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			_wheel.Data.DataChanged += OnDataChange;
		}

		protected override void UpdateState(bool interactible)
		{
			base.UpdateState(interactible);

			Button.targetGraphic.rectTransform.sizeDelta = interactible ? _originalSize : new Vector2(_originalSize.x, Text.preferredHeight + 20);
		}

		private void Awake()
		{
			// Taken in Awake, before Start can shrink the graphic, so that unlocking restores the
			// full size.
			_originalSize = Button.targetGraphic.rectTransform.sizeDelta;
		}

		private void OnDataChange()
		{
			transform.DOScale(1.2f, 0.2f);
			// The state is applied when the shrink half starts, so the resize happens at full
			// scale.
			transform.DOScale(1f, 0.2f).SetDelay(0.2f).OnStart(() => { UpdateState(!_wheel.Data.Locked); });
		}

		private void Start()
		{
			UpdateState(!_wheel.Data.Locked);
		}
	}
}
