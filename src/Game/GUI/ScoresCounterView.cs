/*
 * Animates score gains instead of updating the number at once. The base amount-change handler is
 * overridden as empty. Each ViewDamaged signal pulls a text clone from TextPool showing the gain
 * since the previous signal. The clone pops from zero scale 40 units below the score, then fades
 * while moving back to the score's height. On arrival it is despawned, and the score text takes
 * the outline material, grows to 1.2 times, shows the new total and shrinks back with its cached
 * material restored.
 */
using System.Globalization;
using ValviNia.Counters.Views;
using ValviNia.Extensions;
using ValviNia.Game.Signals;
using ValviNia.UI;
using DG.Tweening;
using TMPro;
using UnityEngine;
using Zenject;

namespace ValviNia.Game.GUI
{
	public class ScoresCounterView : CounterView
	{
		[SerializeField] private Material _outlinedMaterial;
		[Inject] private TextPool _pool;
		[Inject] private ViewDamaged _viewDamaged;
		private float _prevValue;
		private float _originalSize;
		private Material _originalMaterial;

		protected override void UpdateText()
		{
			base.UpdateText();
			// Caches the size and material after each text update so the 1.2x bump and the
			// outline always return to them, even when two bumps overlap.
			_originalSize = AmountText.fontSize;
			_originalMaterial = AmountText.fontMaterial;
		}

		protected override void OnAmountChange()
		{
		}

		/// <summary>
		/// These overrides skip the base versions and subscribe only to ViewDamaged.
		/// </summary>
		protected override void OnEnable()
		{
			_viewDamaged.Listen(OnUpdateView);
		}

		protected override void OnDisable()
		{
			_viewDamaged.Unlisten(OnUpdateView);
		}

		private void OnCloneScaleComplete(TextMeshProUGUI clone, float score)
		{
			clone.DOFade(0, 0.45f);
			clone.transform.DOLocalMoveY(AmountText.transform.localPosition.y, 0.3f).SetEase(Ease.InBack).OnComplete(
				() => { OnCloneReach(clone, score); });
		}

		private void OnCloneReach(TextMeshProUGUI clone, float score)
		{
			_pool.Despawn(clone);
			AmountText.fontMaterial = _outlinedMaterial;
			AmountText.DoFontSize((int) (_originalSize * 1.2f), 0.2f).OnComplete(() =>
			{
				AmountText.text = score.ToString(CultureInfo.InvariantCulture);
				AmountText.DoFontSize(_originalSize, 0.2f)
					.OnComplete(() => { AmountText.fontMaterial = _originalMaterial; });
			});
		}

		private void OnUpdateView(int scores)
		{
			var clone = _pool.Spawn(AmountText);
			// The gain shown is scores minus _prevValue. Previous 120 and now 170 shows 50.
			// _prevValue starts at 0, so the first signal shows the whole total.
			ResetClone(clone, scores - _prevValue);
			_prevValue = scores;
			clone.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack).OnComplete(() => { OnCloneScaleComplete(clone, scores); });
		}

		private void ResetClone(TextMeshProUGUI clone, float amount)
		{
			clone.transform.localPosition = AmountText.transform.localPosition - new Vector3(0, 40, -1);
			clone.transform.SetScale(0);
			clone.text = amount.ToString(CultureInfo.InvariantCulture);
			clone.SetAlpha(1);
			clone.gameObject.SetActive(true);
		}
	}
}
