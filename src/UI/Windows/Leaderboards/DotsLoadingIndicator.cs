/*
 * Animated loading dots. While enabled, a looping sequence types four dots over 1.5s, pauses 0.3s,
 * and repeats. Disabling kills the sequence. SetActive(true) clears the text first, so each
 * showing starts from empty. Awake hides the indicator at start.
 */
using DG.Tweening;
using ValviNia.Extensions;
using TMPro;
using UnityEngine;

namespace ValviNia.UI.Windows.Leaderboards
{
	[RequireComponent(typeof(TextMeshProUGUI))]
	public class DotsLoadingIndicator : MonoBehaviour
	{
		private TextMeshProUGUI _text;

		private Sequence _sequense;

		public void SetActive(bool active)
		{
			if (active)
			{
				_text.text = string.Empty;
			}

			gameObject.SetActive(active);
		}

		private void Awake()
		{
			_text = GetComponent<TextMeshProUGUI>();

			SetActive(false);
		}

		private void OnEnable()
		{
			_sequense = DOTween.Sequence()
				.Append(_text.DoText("....", 1.5f))
				.AppendInterval(0.3f)
				.SetLoops(int.MaxValue);	
		}

		private void OnDisable()
		{
			if (_sequense == null)
			{
				return;
			}
			
			_sequense.Kill();

			_sequense = null;
		}
	}
}
