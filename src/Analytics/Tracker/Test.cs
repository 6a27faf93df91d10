/*
 * Drives the analytics tracker by hand from an on-screen debug panel. Start installs a
 * configuration on the shared EventTracker and then overrides several of its fields, including
 * both URLs, with this class's static endpoints. OnGUI buttons send events, read, delete or
 * package stored events, send a packet, clear or flush cached prefs, and toggle an automatic
 * emitter. While the emitter is on, Update picks the normal or the error endpoint at random before
 * each send, so SingleUrl on the shared configuration changes from event to event. UrlHelpers
 * turns a JSON tree into a form-encoded string, and WWWHelper posts a string and polls once a
 * second for the reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ValviNia.Analytics.Tracker
{
    public class Test : MonoBehaviour
    {
        /// <summary>
        /// Endpoints copied into the tracker's configuration; SendSingleEvent and SendWithError
        /// switch SingleUrl between the first two before each send.
        /// </summary>
        public static string SingleUrl = "http://192.168.2.3:4567/in";
        public static string ErrorUrl = "http://127.0.0.1:4567/error";
        public static string PacketUrl = "http://192.168.2.3:4567/in";
        public static string PostTestUrl = "http://httpbin.org/post";

        private TestEventEmitter _emitter;
        private bool _isEmitterOn;
        /// <summary>
        /// Emitted events per minute: Update waits 60 / _frequency seconds between sends, so 500
        /// gives one event about every 0.12 s.
        /// </summary>
        private int _frequency = 500;
        /// <summary>
        /// Time of the last emitted event; Update compares it against UtcNow to space the sends.
        /// </summary>
        private DateTime _date = DateTime.UtcNow;

        private void Start()
        {
            // The assignments after this configuration is installed set session length, package
            // size, request mode and both URLs, so for those properties they take the place of
            // whatever the constructor set.
            Configuration configuration = new Configuration("1.0", 0, 10, true, "http://tracker.example/packet", "http://tracker.example/in", false) {IsDebug = true};
            // Source of the events sent by both send helpers.
            _emitter = new TestEventEmitter(0);

            EventTracker.Instance.Configuration = configuration;
            EventTracker.Instance.Configuration.SessionDuration = 10;
            EventTracker.Instance.Configuration.MaxPackageSize = 10;
            EventTracker.Instance.Configuration.UseSyncWebRequests = false;
            EventTracker.Instance.Configuration.SingleUrl = SingleUrl;
            EventTracker.Instance.Configuration.PacketUrl = PacketUrl;
        }

        private void Update()
        {
            if (_isEmitterOn)
            {
                // Checked once per frame, so at most one event goes out per frame; when frames are
                // longer than the interval, fewer than _frequency events go out per minute.
                if ((DateTime.UtcNow - _date).TotalSeconds > 60.0f / _frequency)
                {
                    // Range on ints excludes the upper bound, so 0–4 send to the normal endpoint
                    // and 5–9 to the error endpoint: an even split.
                    int sendType = UnityEngine.Random.Range(0, 10);
                    if (sendType < 5)
                    {
                        SendSingleEvent();
                    }
                    else
                    {
                        SendWithError();
                    }

                    // Reset only after a send, so the next interval counts from the last event;
                    // switching the emitter on after a long pause sends at once.
                    _date = DateTime.UtcNow;
                }
            }
        }

        /// <summary>
        /// Immediate-mode panel redrawn on every GUI event; each button returns true on the event
        /// that completes its click, and its action runs then.
        /// </summary>
        private void OnGUI()
        {
            if (GUI.Button(new Rect(5, 5, 125, 30), "Send event"))
            {
                SendSingleEvent();
            }

            if (GUI.Button(new Rect(135, 5, 150, 30), string.Format("EventEmitter on: {0}", _isEmitterOn)))
            {
                _isEmitterOn = !_isEmitterOn;
            }

            if (GUI.Button(new Rect(5, 40, 125, 30), "Fail event"))
            {
                SendWithError();
            }

            // Flips IsAutoSessionCounter on the tracker's configuration; the label shows the value
            // read while drawing.
            if (GUI.Button(new Rect(135, 40, 150, 30), string.Format("AutoSession on: {0}", EventTracker.Instance.Configuration.IsAutoSessionCounter)))
            {
                EventTracker.Instance.Configuration.IsAutoSessionCounter = !EventTracker.Instance.Configuration.IsAutoSessionCounter;
            }

            if (GUI.Button(new Rect(5, 80, 125, 30), "Get events"))
            {
                // The events returned are discarded; this only runs the storage read.
                EventTracker.Instance.EventStorage.Get();
            }

            if (GUI.Button(new Rect(5, 115, 125, 30), "Delete events"))
            {
                // Delete removes what Get read, so the current window is read first.
                EventTracker.Instance.EventStorage.Get();
                EventTracker.Instance.EventStorage.Delete();
            }

            if (GUI.Button(new Rect(5, 150, 125, 30), "Get packet"))
            {
                // Builds a packet with the live configuration from the events read from storage
                // and only logs it; nothing is sent or deleted.
                MetaAggregator metaAggregator = new MetaAggregator();
                metaAggregator.Configuration = EventTracker.Instance.Configuration;
                JSONNode packet = metaAggregator.CreatePackage(EventTracker.Instance.EventStorage.Get());
                Debug.Log(packet.ToString());
            }

            if (GUI.Button(new Rect(5, 185, 125, 30), "Send packet"))
            {
                // Sending is left to the tracker's package sender worker.
                EventTracker.Instance.PackageSenderWorker.Send();
            }
            if (GUI.Button(new Rect(5, 220, 125, 30), "Clear all"))
            {
                // Empties the cached prefs; the Save force button flushes the cache with Flush.
                CachedPlayerPrefs.DeleteAll();
            }

            if (GUI.Button(new Rect(5, 255, 125, 30), "Switch scene"))
            {
                // Loads the scene at build index 1.
                Application.LoadLevel(1);
            }

            if (GUI.Button(new Rect(135, 255, 125, 30), "Save force"))
            {
                CachedPlayerPrefs.Flush();
            }
        }

        /// <summary>
        /// Both helpers write SingleUrl on the shared configuration, so the chosen endpoint stays
        /// in place for every later send until the other helper runs.
        /// </summary>
        private void SendWithError()
        {
            EventTracker.Instance.Configuration.SingleUrl = ErrorUrl;
            EventTracker.Instance.Send(_emitter.GetEvent());
        }

        private void SendSingleEvent()
        {
            EventTracker.Instance.Configuration.SingleUrl = SingleUrl;
            EventTracker.Instance.Send(_emitter.GetEvent());
        }
    }


    public static class UrlHelpers
    {
        /// <summary>
        /// Flattens a JSON tree into key=value pairs joined by '&amp;', escaping keys and values.
        /// Leaves (Count 0) emit their path; objects and arrays recurse, passing down the path
        /// built so far as prefix. For {"a":{"b":1}} the root call passes prefix "" to a, a passes
        /// prefix "a" to b, and b emits a[b]=1, escaped as a%5Bb%5D=1; {"x":[5,6]} gives
        /// x[0]=5&amp;x[1]=6. An empty object or array also has Count 0, so it is emitted as one
        /// pair rather than skipped.
        /// </summary>
        public static string ToQueryString(this JSONNode request, string key = "", string prefix = "")
        {
            List<string> items = new List<string>();

            if (request.Count == 0)
            {
                string prefixKey = string.IsNullOrEmpty(prefix) ? key : string.Format("{0}[{1}]", prefix, key);
                return string.Format("{0}={1}", Uri.EscapeDataString(prefixKey), Uri.EscapeDataString(request.Value));
            }

            if (request is JSONClass)
            {
                foreach (KeyValuePair<string, JSONNode> node in (JSONClass) request)
                {
                    items.Add(ToQueryString(node.Value, node.Key, string.IsNullOrEmpty(prefix) ? key : string.Format("{0}[{1}]", prefix, key)));
                }
            }

            if (request is JSONArray)
            {
                var i = 0;
                foreach (JSONNode arrValue in (JSONArray) request)
                {
                    items.Add(ToQueryString(arrValue, i.ToString(), string.IsNullOrEmpty(prefix) ? key : string.Format("{0}[{1}]", prefix, key)));
                    i++;
                }
            }

            return String.Join("&", items.ToArray());
        }

        /// <summary>
        /// Sends the base and packet nodes as JSON text in two form fields named base and packet,
        /// so each arrives as one escaped string rather than as a flattened tree.
        /// </summary>
        public static string PacketObjectToForm(this JSONNode request)
        {
            return new JSONClass
            {
                {"base", request["base"].ToString()},
                {"packet", request["packet"].ToString()}
            }.ToQueryString();
        }
    }

    public class WWWHelper
    {
        public Configuration Configuration;

        private UTF8Encoding _encoding = new UTF8Encoding();

        /// <summary>
        /// Coroutine, so it runs only when started with StartCoroutine. It starts the POST, then
        /// waits a second before each completion check, calling back with the response text, or
        /// with "timeout" after WebRequestTimeout / 1000 checks without a result.
        /// </summary>
        public IEnumerator Post(string url, string jsonString, Action<string> callback)
        {
            var www = new WWW(url, _encoding.GetBytes(jsonString));

            float timer = 0;
            while (timer < Configuration.WebRequestTimeout/ 1000)
            {
                yield return new WaitForSeconds(1f);
                timer++;
                // isDone is read only after each one-second wait, so even a fast reply is reported
                // no sooner than one second after the POST starts.
                if (www.isDone)
                {
                    callback(www.text);
                    yield break;
                }
            }

            callback("timeout");
        }

    }
}
