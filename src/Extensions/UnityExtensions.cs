/*
 * Extension helpers for Unity UI, TextMeshPro and DOTween: setters that change only scale or
 * alpha, and tweens that drive TextMeshPro properties through DOTween.To getter/setter pairs. Each
 * tween helper returns its tween so callers can chain it.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ValviNia.Extensions
{
	public static class UnityExtensions
	{
		public static Transform SetScale(this Transform transform, float scale)
		{
			transform.localScale = new Vector3(scale, scale, scale);
			return transform;
		}

		public static void SetAlpha(this Graphic graphic, float alpha)
		{
			// Color is a struct, so it is copied, changed and assigned back; assigning
			// graphic.color.a directly does not compile.
			var color = graphic.color;
			color.a = alpha;
			graphic.color = color;
		}

		public static void SetAlpha(this TextMeshProUGUI text, float alpha)
		{
			var color = text.color;
			color.a = alpha;
			text.color = color;
		}

		public static void SetAlpha(this SpriteRenderer sprite, float alpha)
		{
			var color = sprite.color;
			color.a = alpha;
			sprite.color = color;
		}

		public static void DestroyChildren(this Transform transform)
		{
			// Object.Destroy is deferred to the end of the frame, so the children stay in place
			// while iterating and are still counted right after this returns.
			foreach (Transform child in transform)
			{
				Object.Destroy(child.gameObject);
			}
		}

		/// <summary>
		/// Grows to full size with an overshoot; more steps can be appended to the sequence.
		/// </summary>
		public static Sequence DoScaleFastElastic(this Transform transform, float duration = 0.4f)
		{
			return DOTween.Sequence()
				.Append(transform.DOScale(1f, duration).SetEase(Ease.OutBack));
		}

		/// <summary>
		/// Types the text letter by letter.
		/// </summary>
		public static Tween DoText(this TextMeshProUGUI text, string endValue, float duration)
		{
			// x runs from 0 to the string length and the cast truncates: a 10-letter string at x =
			// 4.7 shows 4 letters, and the full text appears only when x reaches 10.
			return DOTween.To(() => 0f, x => text.text = endValue.Substring(0, (int) x), endValue.Length, duration);
		}

		public static Tweener DoFontSize(this TextMeshProUGUI text, float endValue, float duration)
		{
			return DOTween.To(() => text.fontSize, x => text.fontSize = x, endValue, duration);
		}

		public static Tweener DOFade(this TextMeshProUGUI text, float endValue, float duration)
		{
			return DOTween.To(() => text.color.a, text.SetAlpha, endValue, duration);
		}

		/// <summary>
		/// Starts from the given gradient and returns to the text's own one.
		/// </summary>
		public static Tween DoGradientFrom(this TextMeshProUGUI text, VertexGradient from, float duration)
		{
			// The target gradient is read before the vertex gradient is enabled; the tween then
			// blends every corner from the given gradient to it as x goes from 0 to 1.
			var to = text.colorGradient;
			text.enableVertexGradient = true;

			return DOTween.To(() => 0f, x => text.colorGradient = new VertexGradient(
					Color.Lerp(from.topLeft, to.topLeft, x),
					Color.Lerp(from.topRight, to.topRight, x),
					Color.Lerp(from.bottomLeft, to.bottomLeft, x),
					Color.Lerp(from.bottomRight, to.bottomRight, x)),
				1f, duration);
		}

		/// <summary>
		/// Starts the outline in the given color and returns to the text's own one.
		/// </summary>
		public static Tween OutlineFrom(this TextMeshProUGUI text, Color from, float duration)
		{
			Color to = text.outlineColor;

			return DOTween.To(() => 0f, x => text.outlineColor = Color.Lerp(from, to, x), 1f, duration);
		}

		public static Tween DoOutlineFade(this TextMeshProUGUI text, float endValue, float duration)
		{
			// outlineColor is a Color32 with byte channels, so the getter scales alpha to 0..1 and
			// the setter scales it back: x = 0.5 stores (byte)127.5, which is 127.
			return DOTween.To(() => text.outlineColor.a / 255f, x =>
			{
				var color = text.outlineColor;
				color.a = (byte) (x * 255);
				text.outlineColor = color;
			}, endValue, duration);
		}
	}
}
