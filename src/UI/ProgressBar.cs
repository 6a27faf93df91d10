/*
 * Holds a range and a current value and shows their ratio as the fill's X scale. SetImmediate
 * jumps straight there. SetValue tweens the value, and each tween step redraws through Refresh.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace ValviNia.UI
{
    /// <summary>
    /// Fills from min to max by scaling its fill along X.
    /// </summary>
    public class ProgressBar : MonoBehaviour
    {
        private const float DURATION = 1f;

        [SerializeField] private Transform _fill;

        private float _min;
        /// <summary>
        /// Until parameters are set, the range is 0 to 1.
        /// </summary>
        private float _max = 1f;
        private float _value;
        private Tween _tween;

        public void SetImmediate(int min, int max, int value)
        {
            SetNewParams(min, max, value);
            Refresh();
        }

        /// <summary>
        /// This does not redraw, so call Refresh or SetValue afterwards to show the change.
        /// </summary>
        public void SetNewParams(int min, int max, int from)
        {
            _min = min;
            _max = max;
            _value = from;
        }

        public void SetValue(int target, Action onDone = null)
        {
            // Killing the running tween stops two tweens writing _value at once. The killed
            // tween's onDone is not called.
            if (_tween != null) _tween.Kill();

            _tween = DOTween.To(() => _value, x =>
                {
                    _value = x;
                    Refresh();
                }, target, DURATION)
                .OnComplete(() =>
                {
                    if (onDone != null) onDone();
                });
        }

        public void Refresh()
        {
            // For example, min 0, max 100 and value 25 give scale 0.25, and values outside the
            // range clamp to 0 or 1. Min and max must differ.
            _fill.localScale = new Vector3(Mathf.Clamp01((_value - _min) / (_max - _min)), 1f, 1f);
        }
    }
}
