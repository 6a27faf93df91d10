/*
 * Fades the image's alpha. Show activates the object before fading in, and Hide deactivates it
 * only when its fade-out completes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ValviNia.UI
{
    /// <summary>
    /// Dark screen behind windows and the cheats panel.
    /// </summary>
    public class WindowMask : MonoBehaviour
    {
        [SerializeField] private Image _image;

        private Tween _tween;

        public void Show(float alpha, float duration)
        {
            gameObject.SetActive(true);
            Fade(alpha, duration);
        }

        public void Hide(float duration)
        {
            Fade(0f, duration).OnComplete(() => gameObject.SetActive(false));
        }

        private Tween Fade(float alpha, float duration)
        {
            // Killing the previous fade means a Show during a Hide cancels the pending
            // deactivation, because a killed tween's OnComplete does not run.
            if (_tween != null) _tween.Kill();

            return _tween = _image.DOFade(alpha, duration);
        }
    }
}
