/*
 * Pulses a counter's text once its amount is at most _startValue and above zero. On each change in
 * that range, the text grows toward 1.5 times its size in a looping yoyo tween, and a clone of the
 * number pops to three times size while fading out. Outside that range the tween is completed and
 * killed and the size restored. Beep plays the sound at most once per change.
 */
using System.Globalization;
using ValviNia.Counters;
using ValviNia.Counters.Views;
using ValviNia.Extensions;
using ValviNia.SoundFX;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace ValviNia.Game.GUI
{
	[RequireComponent(typeof(CounterView))]
	public class Blink : MonoBehaviour
	{
		[SerializeField] private int _startValue;
		[SerializeField] private TextMeshProUGUI _text;
		private ICounter _counter;
		private float _originalSize;
		private TextMeshProUGUI _textClone;
		private Tweener _tweener;
		private bool _beeped = true;

		private void Awake()
		{
			_counter = GetComponent<CounterView>().Counter;
			if (_text == null)
				_text = GetComponent<TextMeshProUGUI>();
			_originalSize = _text.fontSize;
		}

		private void Start()
		{
			// The clone is made in Start, after Awake cached the original size. Changes that
			// arrive earlier return at the null check below without pulsing.
			_textClone = Instantiate(_text, _text.transform.parent, true);
			_textClone.gameObject.SetActive(false);
		}

		private void OnEnable()
		{
			_counter.OnChange += OnCounterChange;
		}

		private void OnDisable()
		{
			_counter.OnChange -= OnCounterChange;
		}

		private void OnCounterChange()
		{
			var amount = _counter.Amount;
			if (amount > _startValue || amount <= 0)
			{
				if (_tweener != null)
					_tweener.Kill(true);
				_text.fontSize = _originalSize;
				_tweener = null;
				return;
			}

			// Half-cycle length is 0.25 s per unit left, so amount 4 gives 1 s and amount 20 gives
			// 5 s, capped to 3 s.
			var duration = 0.25f * amount;
			if (duration > 3)
				duration = 3;

			if (_textClone == null)
				return;
			
			_textClone.gameObject.SetActive(true);
			_textClone.SetAlpha(1);
			_textClone.fontSize = _originalSize;
			_textClone.text = amount.ToString(CultureInfo.InvariantCulture);

			// Cleared here so that the next tween step through Beep plays the sound once for this
			// change.
			_beeped = false;
			
			if (_tweener == null)
			{
				_tweener = _text.DoFontSize((int) (_originalSize * 1.5f), duration)
					.SetEase(Ease.OutCubic)
					.OnStepComplete(Beep).SetLoops(-1, LoopType.Yoyo);
			}
			else
			{
				// Reuses the running tween with the new duration rather than stacking a second
				// one.
				_tweener.ChangeValues(_originalSize, (int) (_originalSize * 1.5f), duration);
			}


			_textClone.DOFade(0, 1f);
			_textClone.DoFontSize(_originalSize * 3, 0.75f)
				.SetEase(Ease.Linear)
				.OnComplete(() => { _textClone.gameObject.SetActive(false); });
		}

		private void Beep()
		{
			if (!_beeped)
				Sounds.Play(Track.Name.CounterBlink);
			_beeped = true;
		}
	}
}
