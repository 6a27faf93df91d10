using System;
using System.Collections.Generic;
using UnityEngine;

namespace ValviNia.Analytics.Tracker
{
    /// <summary>
    /// Stores each event, posts it alone and deletes it once the server has taken it; whatever
    /// stays stored goes out in packets every SendInterval. Server answers are handled on the
    /// main thread in Update.
    /// </summary>
    public class EventTracker : MonoBehaviour, IConfigurable
    {
        private readonly List<Action> _answers = new List<Action>();
        private readonly WebRequest _webRequest = new WebRequest();
        private Configuration _configuration;
        private int _waiting;
        private float _timer;

        public static EventTracker Instance { get; private set; }

        public EventStorage EventStorage { get; private set; }

        public PackageSenderWorker PackageSenderWorker { get; private set; }

        public Configuration Configuration
        {
            get { return _configuration; }
            set { _configuration = EventStorage.Configuration = _webRequest.Configuration = PackageSenderWorker.Configuration = value; }
        }

        public void Send(string json)
        {
            var node = (JSONClass) JSONNode.Parse(json);

            if (Configuration != null)
            {
                CountSession();
                node.Add("session_id", Configuration.SessionCount.ToString());
            }

            var index = EventStorage.Add(node);

            if (Configuration == null)
                return;

            _waiting++;
            _webRequest.PostString(node, (error, response) => OnMainThread(() =>
            {
                _waiting--;
                if (error == null)
                    EventStorage.Delete(index);
                else
                    this.Log(string.Format("Event {0} not sent: {1}", index, error.Message));
            }));
        }

        private void Awake()
        {
            Instance = this;
            EventStorage = gameObject.AddComponent<EventStorage>();
            PackageSenderWorker = new PackageSenderWorker(EventStorage, OnMainThread);
        }

        private void Update()
        {
            Action[] answers;
            lock (_answers)
            {
                answers = _answers.ToArray();
                _answers.Clear();
            }
            foreach (var answer in answers)
            {
                answer();
            }

            if (Configuration == null)
                return;

            _timer += Time.deltaTime * 1000;
            if (_timer < Configuration.SendInterval)
                return;

            _timer = 0;
            // Events still waiting for their own answer are not packed again.
            if (_waiting == 0)
                PackageSenderWorker.Send();
            CachedPlayerPrefs.Flush();
        }

        private void OnApplicationPause(bool pause)
        {
            if (pause)
                CachedPlayerPrefs.Flush();
        }

        private void OnApplicationQuit()
        {
            CachedPlayerPrefs.Flush();
        }

        /// <summary>
        /// A new session starts when more than SessionDuration minutes have passed since the last
        /// event.
        /// </summary>
        private void CountSession()
        {
            var now = DateTime.Now;
            if (Configuration.IsAutoSessionCounter && (now - Configuration.LastEventTime).TotalMinutes > Configuration.SessionDuration)
                CachedPlayerPrefs.SetInt("mtSessionId", Configuration.SessionCount + 1);
            CachedPlayerPrefs.SetString("lastEventTime", now.ToString());
        }

        private void OnMainThread(Action action)
        {
            lock (_answers)
            {
                _answers.Add(action);
            }
        }
    }
}
