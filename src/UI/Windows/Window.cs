using System;
using System.Linq;
using ValviNia.Extensions;
using ValviNia.SoundFX;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.UI.Windows
{
	[Flags]
	public enum DialogButtons
	{
		Accept = 1,
		Cancel = 2
	}

	/// <summary>
	/// Base of every window. WindowsManager creates it from its prefab, calls Init, then Show; Close
	/// animates it out and CloseImmediate destroys it and reports the result.
	/// </summary>
	public abstract class Window : MonoBehaviour
	{
		public class Parameters
		{
		}

		[SerializeField] protected Track.Name OpenSound = Track.Name.WindowOpen;

		[SerializeField] private Button _closeButton;

		[Inject(Id = "Blocker")] public GameObject Blocker { get; private set; }

		private AnimatedAppearance[] _appearances;

		private Action<bool> _onClose;

		public abstract void Init(Parameters parameters = null);

		public virtual void Show(Action callback = null)
		{
			gameObject.SetActive(true);

			Sounds.Play(OpenSound);

			transform.SetScale(0f)
				.DoScaleFastElastic()
				.AppendCallback(() => { AppearGUI(callback); });
		}

		public Window OnClose(Action<bool> callback)
		{
			_onClose += callback;
			return this;
		}

		protected virtual void OnEnable()
		{
			// Parts that appear later start hidden.
			_appearances = GetComponentsInChildren<AnimatedAppearance>();
			foreach (var appearance in _appearances)
			{
				appearance.Hide();
			}

			if (_closeButton != null)
			{
				_closeButton.onClick.AddListener(OnCloseClick);
			}
		}

		protected virtual void OnDisable()
		{
			if (_closeButton != null)
			{
				_closeButton.onClick.RemoveListener(OnCloseClick);
			}
		}

		protected virtual void Close(bool accept)
		{
			Blocker.SetActive(true);

			Sounds.Play(Track.Name.WindowClose);

			transform.DOScale(0f, 0.2f)
				.SetEase(Ease.InBack)
				.OnComplete(() => CloseImmediate(accept));
		}

		protected void CloseImmediate(bool accept)
		{
			Blocker.SetActive(false);
			gameObject.SetActive(false);
			Destroy(gameObject);

			WindowsManager.Closed(this, accept, _onClose);
		}

		protected void OnCloseClick()
		{
			Close(false);
		}

		/// <summary>
		/// The window's animated parts appear in their Order; the callback runs with the last one.
		/// </summary>
		protected void AppearGUI(Action callback)
		{
			if (_appearances.Length == 0)
			{
				if (callback != null) callback();
				return;
			}

			Sounds.Play(Track.Name.GuiAppear);

			var last = _appearances.OrderBy(x => x.Order).Last();
			foreach (var appearance in _appearances)
			{
				appearance.Appear(appearance == last ? callback : null);
			}
		}
	}
}
