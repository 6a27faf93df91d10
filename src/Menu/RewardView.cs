/*
 * Shows one level's reward, reading the sprite key and the amount from the injected Levels entry
 * for that level. Init applies them at once. Change applies the same values but swaps the sprite
 * inside a scale-and-fade animation, and can report when that animation ends.
 */
using System;
using ValviNia.Counters;
using ValviNia.Sprites;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.Menu
{
	public class RewardView : MonoBehaviour
	{
		[SerializeField] private GameObject _lock;
		[SerializeField] private TextMeshProUGUI _amount;
		[SerializeField] private Image _image;

		[Inject]
		private Levels _levels;

		public void Init(int level)
		{
			var amount = _levels[level].Value;

			_image.sprite = SpriteCollection.Get<Levels.Reward>(_levels[level].Key);
			_amount.text = amount.ToString();

			// The count shows only above 1. Amount 1 hides it, 3 shows "3", and a negative amount
			// hides it and shows the lock instead.
			_amount.gameObject.SetActive(amount > 1);
			_lock.SetActive(amount < 0);
		}

		public void Change(int level, Action callback = null)
		{
			var amount = _levels[level].Value;
			var sprite = SpriteCollection.Get<Levels.Reward>(_levels[level].Key);

			_lock.SetActive(amount < 0);
			_amount.text = amount.ToString();
			_amount.gameObject.SetActive(amount > 1);

			_image.transform.DOScale(1.5f, 0.5f);
			// The sprite is swapped while the image is fully faded out. The return tweens wait 0.6
			// s, so they start after this 0.5 s fade has ended, and the callback comes about 1.1 s
			// after the call.
			_image.DOFade(0f, 0.5f).OnComplete(() => { _image.sprite = sprite; });

			_image.transform.DOScale(1f, 0.5f).SetDelay(0.6f);
			_image.DOFade(1f, 0.5f).SetDelay(0.6f).OnComplete(() =>
			{
				if (callback != null) callback();
			});
		}
	}
}
