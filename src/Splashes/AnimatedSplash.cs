/*
 * Splash that starts its sprite invisible at three quarters of its scene scale. Over three seconds
 * it fades the sprite in and grows it back, calling back when the fade ends. Awake records the
 * original scale before Start or Play shrinks it.
 */
namespace ValviNia.Splashes
{
    using System;
    using ValviNia.Extensions;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    public class AnimatedSplash : Splash
    {
        public override void Play(Action callback = null)
        {
            Refresh();
            _sprite.transform.DOScale(_originalScale, 3f);
            _sprite.DOFade(1f, 3f).OnComplete(() => callback?.Invoke());
        }

        private void Awake()
        {
            _originalScale = _sprite.transform.localScale;
        }

        private void Start()
        {
            Refresh();
        }

        private void Refresh()
        {
            _sprite.SetAlpha(0f);
            _sprite.transform.SetScale(_originalScale.x * 0.75f);
        }

        [SerializeField]
        private SpriteRenderer _sprite;

        private Vector3 _originalScale;
    }
}
