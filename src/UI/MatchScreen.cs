/*
 * Fits this RectTransform to screens narrower than the reference aspect, once on Start. It scales
 * the transform down by the ratio of the two aspects and makes its height larger by the same
 * ratio, so the scaled rect still covers the full screen height.
 */
namespace ValviNia.UI
{
    using UnityEngine;

    public class MatchScreen : MonoBehaviour
    {
        [SerializeField]
        private int _referenceHeight = 1136;

        [SerializeField]
        private int _referenceWidth = 640;

        private void Start()
        {
            Match();
        }

        private void Match()
        {
            var camera = Camera.main;
            var height = camera.pixelHeight;
            var width = camera.pixelWidth;

            if (height == _referenceHeight && width == _referenceWidth) return;

            var rt = transform as RectTransform;

            if (rt == null) return;

            var refAspect = (float) _referenceWidth / _referenceHeight;

            // Example: reference 640x1136 has aspect 0.563 and a 1080x2340 camera has 0.462, so
            // the multiplier is 0.82. The scale shrinks to 0.82 and the height grows to 1136/0.82
            // ≈ 1387. Wider screens are left untouched.
            if (camera.aspect >= refAspect) return;

            var multiplier = camera.aspect/refAspect;

            rt.localScale *= multiplier;
            rt.sizeDelta = new Vector2(_referenceWidth, _referenceHeight/multiplier);
        }
    }
}
