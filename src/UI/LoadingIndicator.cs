using UnityEngine;
using UnityEngine.UI;

namespace ValviNia.UI
{
    using DG.Tweening;
    using Languages;

    public class LoadingIndicator : MonoBehaviour
    {
        [SerializeField]
        private Image _main;
        [SerializeField]
        private Image _flare;
        [SerializeField]
        private Sprite _engSprite;
        private Material _material;
        private Sprite _ruSprite;
        private Sequence _sequense;

        private float OffsetX
        {
            get { return _material.GetTextureOffset("_GradientTex").x; }
            set { _material.SetTextureOffset("_GradientTex", new Vector2(value, 0)); }
        }

        private void Start()
        {
            ChangeLanguage(Localization.CurrentLanguage);
            Play(0);
        }

        private void Play(float delay)
        {
            // Loops forever: reset the gradient offset to 0.5, wait, slide it to -2 over 1.5 s,
            // then restart with a 1 s pause. Only the first pass after Start or OnEnable starts
            // without delay. A new pass replaces the running one, so only one ever plays.
            _sequense?.Kill();
            _sequense = DOTween.Sequence()
                .AppendCallback(() => { OffsetX = 0.5f; })
                .AppendInterval(delay)
                .Append(DOTween.To(() => OffsetX, x => OffsetX = x, -2f, 1.5f))
                .AppendCallback(() => { Play(1f); });
        }

        /// <summary>
        /// The sequence re-queues itself, so it must be killed here or it keeps running while the
        /// object is hidden.
        /// </summary>
        private void OnDisable()
        {
            if (_sequense == null) return;

            _sequense.Kill();

            _sequense = null;
        }

        private void OnEnable()
        {
            Play(0);
        }

        private void ChangeLanguage(Language lang)
        {
            // Any language other than Russian gets the English sprite.
            var sprite = lang == Language.Ru ? _ruSprite : _engSprite;

            _main.sprite = sprite;
            _flare.sprite = sprite;
        }

        private void Awake()
        {
            // Awake runs before Start, so this captures the scene's sprite as the Russian one
            // before ChangeLanguage can replace it.
            _ruSprite = _main.sprite;
            // Works on a copy so that animating the offset does not change the shared material
            // used by other images.
            _material = new Material(_flare.material);
            _flare.material = _material;
        }
    }
}
