/*
 * Shrinks and grows the settings button with DOTween and opens or closes its panel on each click.
 * Every panel change goes through SetExpanded, which plays the open or close sound, calls
 * Events.Settings only when the panel opens, and fires StateChanged. Hide closes the panel before
 * it shrinks the button, and its callback runs once the shrink ends.
 */
using System;
using ValviNia.Analytics;
using ValviNia.SoundFX;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ValviNia.UI.Windows.Settings
{
    /// <summary>
    /// The settings button shown in every room. Open and Hide show and hide it; its button expands
    /// and collapses the panel with the music and language buttons, which StateChanged reports.
    /// </summary>
    public class SettingsWindow : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private GameObject _panel;

        /// <summary>
        /// Starts false, which matches the panel that Start hides.
        /// </summary>
        private bool _expanded;

        public event Action<bool> StateChanged;

        public void Open()
        {
            transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
        }

        public void Hide(Action callback = null)
        {
            // If the panel is already closed, this does nothing: no sound plays and StateChanged
            // does not fire.
            SetExpanded(false);

            transform.DOScale(0f, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
            {
                if (callback != null) callback();
            });
        }

        private void OnEnable()
        {
            // OnDisable removes this listener, so enabling the window again does not add a second
            // one.
            _button.onClick.AddListener(OnClick);
        }

        private void OnDisable()
        {
            _button.onClick.RemoveListener(OnClick);
        }

        private void Start()
        {
            _panel.SetActive(false);
        }

        private void OnClick()
        {
            SetExpanded(!_expanded);
        }

        private void SetExpanded(bool expanded)
        {
            if (_expanded == expanded) return;

            _expanded = expanded;
            _panel.SetActive(expanded);
            Sounds.Play(expanded ? Track.Name.SettingsOpen : Track.Name.SettingsClose);

            if (expanded) Events.Settings();

            if (StateChanged != null) StateChanged(expanded);
        }
    }
}
