/*
 * Base slide-in notification. Each popup keeps a queue of Data entries. Setter calls edit the
 * newest unbaked entry, or create one, and Show bakes it and registers the popup with the global
 * PopupQueue. PopupQueue calls ShowNext, which takes one entry, fills the view, slides to y 0 and
 * calls OnReachDown. GoUp then waits one second and slides back, and OnReachUp runs the queued
 * completion callback and resets the position. Start records the resting y before any showing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValviNia.Game;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace ValviNia.UI.Windows
{
    public class Popup : MonoBehaviour
    {
        protected class Data
        {
            /// <summary>
            /// A baked entry is closed to further edits; later setter calls start a new entry
            /// instead.
            /// </summary>
            public bool Baked;
            public string Message;
        }
        
        [SerializeField] protected TextMeshProUGUI Message;
        
        private float _originalY;
        private readonly Queue<Data> _sequence = new Queue<Data>();
        /// <summary>
        /// One callback is queued per ShowNext call that passes one, and one is dequeued per
        /// OnReachUp, in the same order.
        /// </summary>
        private Queue<Action> _finalCallbacks = new Queue<Action>();

        public Popup SetText(string text)
        {
            GetEditableData<Data>().Message = text;
            return this;
        }

        public void Show()
        {
            if (_sequence.Count <= 0)
            {
                return;
            }
            // Show adds the popup to PopupQueue even when every entry was already baked, as long
            // as the queue is not empty.
            var data = _sequence.LastOrDefault(d => !d.Baked);
            if (data != null)
            {
                data.Baked = true;
            }
            PopupQueue.Add(this);
        }

        public virtual void ShowNext(Action callback = null)
        {
            if (_sequence.Count <= 0)
            {
                return;
            }
            if (callback != null)
            {
                _finalCallbacks.Enqueue(callback);
            }
            // Each ShowNext consumes exactly one entry, so a popup shown twice appears twice in
            // PopupQueue and shows two entries.
            var data = _sequence.Dequeue();
            ShowPrep(data);
            GoDown(OnReachDown);
        }

        protected virtual void ShowPrep(Data data)
        {
            Message.text = data.Message;
        }

        protected virtual void OnReachDown()
        {
            GoUp();
        }

        protected virtual void Refresh()
        {
            var rect = transform as RectTransform;
            if (rect == null)
            {
                return;
            }
            // Puts the popup back at its resting y with x reset to 0.
            rect.anchoredPosition = new Vector2(0, _originalY);
        }

        protected void GoUp()
        {
            var rect = transform as RectTransform;
            if (rect == null)
            {
                return;
            }
            // The popup stays down for a 1 s delay before the 0.2 s slide back to _originalY.
            rect.DOAnchorPosY(_originalY, 0.2f).SetEase(Ease.InSine).SetDelay(1.0f).OnComplete(OnReachUp);
        }

        protected virtual void OnReachUp()
        {
            if (_finalCallbacks.Count > 0)
            {
                // The callback runs before Refresh, so the next queued popup may start in the same
                // frame this one is reset.
                _finalCallbacks.Dequeue()();
            }
            Refresh();
        }

        protected TData GetEditableData<TData>() where TData : Data
        {
            var data = _sequence.LastOrDefault(d => !d.Baked);
            if (data != null)
            {
                // If the newest unbaked entry is a different Data subclass, the as-cast returns
                // null to the caller.
                return data as TData;
            }
            // Builds TData through its first reflected constructor with no arguments, so each Data
            // subclass is expected to have a parameterless constructor listed first.
            data = (Data) (TData) typeof (TData).GetConstructors () [0].Invoke (new object[0]);
            _sequence.Enqueue(data);
            return data as TData;
        }

        private void GoDown(Action callback = null)
        {
            var rect = transform as RectTransform;
            if (rect == null)
            {
                return;
            }
            // Moving to the last sibling when the slide starts draws this popup over its siblings.
            rect.DOAnchorPosY(0f, 0.2f).SetEase(Ease.OutSine).OnStart(() => transform.SetAsLastSibling()).OnComplete(() =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }

        private void Start()
        {
            var rect = transform as RectTransform;
            if (rect == null)
            {
                return;
            }
            // The resting y is the popup's own height; e.g. a popup 120 units tall rests at y 120
            // and slides to 0 to show.
            _originalY = rect.sizeDelta.y;
            Refresh();
        }
    }
}
