/*
 * Slide-in popup announcing a resource reward. SetResource, SetAmount and OnComplete write into
 * the pending queued entry. ShowPrep sets the icon and texts, sizes the holder to fit, collapses
 * the icon and stores the callback. When the popup is down, the icon scales in, then a coroutine
 * waits two frames, runs the callback once, and starts the slide up.
 */
using System;
using System.Collections;
using ValviNia.Game;
using ValviNia.Languages;
using ValviNia.SoundFX;
using ValviNia.Sprites;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ValviNia.UI.Windows
{
    public class RewardPopup : Popup
    {
        private class Data : Popup.Data
        {
            public Resource.Type Reward;
            public int Amount;
            public Action Callback;
            public Data()
            {
                Message = Localization.GetText(LocalizationItem.MessageReward);
            }
        }
        
        [SerializeField] private TextMeshProUGUI _amount;
        [SerializeField] private Image _icon;
        
        private event Action AfterShowCallback;

        public RewardPopup SetResource(Resource.Type type)
        {
            GetEditableData<Data>().Reward = type;
            return this;
        }

        public RewardPopup SetAmount(int amount)
        {
            GetEditableData<Data>().Amount = amount;
            return this;
        }

        public RewardPopup OnComplete(Action callback)
        {
            GetEditableData<Data>().Callback = callback;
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
            var rewardData = data as Data;
            if (rewardData == null)
            {
                return;
            }
            _icon.sprite = SpriteCollection.Get(rewardData.Reward);
            UpdateTexts(rewardData);
            FitSizes();
            AfterShowCallback = rewardData.Callback;
        }

        protected override void OnReachDown()
        {
            // Replaces the base behaviour of calling GoUp directly, so the callback runs before
            // the popup leaves.
            _icon.rectTransform.DOScale(Vector3.one, 0.2f).OnComplete(() => StartCoroutine(WaitTillEnd()));
        }

        private IEnumerator WaitTillEnd()
        {
            // Waits for the end of two frames after the icon has scaled in before running the
            // callback and sliding up.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            if (AfterShowCallback != null)
            {
                AfterShowCallback();
            }
            AfterShowCallback = null;
            GoUp();
        }

        private void FitSizes()
        {
            // Forces a canvas layout so preferredWidth reflects the amount text just set by
            // UpdateTexts.
            Canvas.ForceUpdateCanvases();
            var rectText = _amount.rectTransform;
            var rectImage = _icon.rectTransform;
            var rectHolder  = rectText.parent as RectTransform;
            if (rectHolder == null)
            {
                return;
            }
            var wText  = _amount.preferredWidth;
            rectText.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, wText);
            // Holder width is text width plus icon width plus 5; e.g. text 40 wide with a 64-wide
            // icon gives 109.
            rectHolder.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, wText + rectImage.sizeDelta.x + 5);
          
            rectImage.anchoredPosition = Vector2.zero;
            rectText.anchoredPosition = Vector2.zero;
            var layout = rectText.GetComponentInParent<HorizontalLayoutGroup>();
            // Turning the layout group off and on makes it lay out its children again at the new
            // sizes.
            layout.enabled = false;
            layout.enabled = true;
            // Assigning Vector2.zero sets every scale axis to zero, hiding the icon until
            // OnReachDown scales it to one.
            rectImage.localScale = Vector2.zero;
        }

        private void UpdateTexts(Data data)
        {
            Message.text = data.Message;
            // Only amounts above 1 are printed; e.g. 5 shows "5", while 1 or less shows no number.
            _amount.text = data.Amount > 1 ? data.Amount.ToString() : string.Empty;
        }
    }
}
