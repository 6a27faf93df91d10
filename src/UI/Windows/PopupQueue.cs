/*
 * Shows popups one at a time across the app. Add enqueues a popup and starts it only when nothing
 * is showing. ShowNext passes itself as the popup's completion callback, so the next popup begins
 * after the previous one finishes; an empty queue ends the run.
 */
using System;
using System.Collections.Generic;
using ValviNia.Achievements;

namespace ValviNia.UI.Windows
{
    public static class PopupQueue
    {
        private static bool _showing = false;

        private static Queue<Popup> _queue = new Queue<Popup>();

        public static void Add(Popup popup)
        {
            _queue.Enqueue(popup);
            if (!_showing)
            {
                ShowNext();
            }
        }

        private static void ShowNext()
        {
            if (_queue.Count <= 0)
            {
                _showing = false;
                return;
            }
            _showing = true;
            var popup = _queue.Dequeue();
            popup.ShowNext(ShowNext);
        }
    }
}
