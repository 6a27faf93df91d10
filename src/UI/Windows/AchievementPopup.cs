/*
 * Shows a slide-down popup for an unlocked achievement, with the icon chosen by the achievement
 * kind. SetAchievement and OnComplete write into the popup's pending queued entry, which is
 * created on first use. ShowNext plays the reward sound before the base class dequeues an entry.
 * ShowPrep stores that entry's callback and picks the sprite. The icon starts collapsed and grows
 * in once the popup is down, and only then is the slide up started. The stored callback runs once,
 * when the popup is back up.
 */
using System;
using ValviNia.Achievements;
using ValviNia.Languages;
using ValviNia.SoundFX;
using ValviNia.Sprites;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ValviNia.UI.Windows
{
    public class AchievementPopup : Popup
    {
        private class Data : Popup.Data
        {
            public Achievement.Kind Achievement;
            
            public Action Callback;
            public Data()
            {
                Message = Localization.GetText(LocalizationItem.MessageAchievement);
            }
        }
        
        [SerializeField] private Image _icon;
        [SerializeField] private Sprite[] _sprites;

        private event Action AfterShowCallback;

        public AchievementPopup OnComplete(Action callback)
        {
            GetEditableData<Data>().Callback = callback;
            return this;
        }
        public AchievementPopup SetAchievement(Achievement.Kind type)
        {
            GetEditableData<Data>().Achievement = type;
            return this;
        }

        public override void ShowNext(Action callback = null)
        {
            Sounds.Play (Track.Name.Reward);
            base.ShowNext(callback);
        }

        protected override void ShowPrep(Popup.Data data)
        {
            base.ShowPrep(data);
            var achievementData = data as Data;
            if (achievementData == null)
            {
                return;
            }
            // Held on the popup rather than read from the entry, because the entry has already
            // been dequeued by the time OnReachUp runs.
            AfterShowCallback = achievementData.Callback;
            SetSprite(achievementData.Achievement);
        }


        protected override void Refresh()
        {
            base.Refresh();
            // Vector3.forward is (0, 0, 1), so the x and y scale become zero and the icon is
            // invisible until OnReachDown scales it back to one.
            _icon.rectTransform.localScale = Vector3.forward;
        }

        protected override void OnReachDown()
        {
            // Replaces the base behaviour of calling GoUp directly, so the upward slide waits for
            // the 0.2 s icon scale-in to finish.
            _icon.rectTransform.DOScale(Vector3.one, 0.2f).OnComplete(GoUp);
        }

        protected override void OnReachUp()
        {
            base.OnReachUp();
            if (AfterShowCallback != null)
            {
                AfterShowCallback();
            }
            // Cleared after the call, so one entry's callback can't run again for a later entry
            // that sets none.
            AfterShowCallback = null;
        }
        
        private void SetSprite(Achievement.Kind id)
        {
            // The kind's numeric value is used as the sprite index. For example, with 3 sprites, a
            // kind whose value is 3 or more throws instead of indexing.
            if (id >= (Achievement.Kind)_sprites.Length)
            {
                throw new IndexOutOfRangeException("No sprite for " + id);
            }
            _icon.sprite = _sprites[(int)id];
        }
    }
}
