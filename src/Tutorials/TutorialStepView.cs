using System;
using ValviNia.Extensions;
using ValviNia.Languages;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ValviNia.Tutorials
{
    /// <summary>
    /// The granny with a tutorial message, an optional button and the glow over the element the step
    /// points at (glow is an index into _glows, -1 for none).
    /// </summary>
    public class TutorialStepView : MonoBehaviour
    {
        [SerializeField] private LocalizedText _text;
        [SerializeField] private Button _button;
        [SerializeField] private Transform _granny;
        [SerializeField] private GameObject[] _glows;

        public event Action OnClick;

        public void Show(LocalizationItem item, bool showButton, int glow, bool updateGranny)
        {
            gameObject.SetActive(true);

            _text.Item = item;
            _text.UpdateText();

            _button.gameObject.SetActive(showButton);

            for (var i = 0; i < _glows.Length; i++)
            {
                _glows[i].SetActive(i == glow);
            }

            if (updateGranny)
            {
                _granny.SetScale(0f).DoScaleFastElastic();
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void Awake()
        {
            _button.onClick.AddListener(OnButtonClick);

            // The view starts hidden until a step shows it.
            gameObject.SetActive(false);
        }

        private void OnButtonClick()
        {
            if (OnClick != null) OnClick();
        }
    }
}
