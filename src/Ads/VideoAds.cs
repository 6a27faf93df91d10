/*
 * Wraps a single Tapjoy video placement. Initialize subscribes to Tapjoy events and connects with
 * the SDK key. A successful connection creates the placement and requests content. Tick raises
 * OnReady once, on the first frame Ready is true. Show plays loaded content and stores the
 * caller's callback, which receives true on completion or false on a video error. When nothing is
 * loaded, Show requests content and answers false at once. In the Windows editor, Show reports
 * success immediately.
 */
using System;
using TapjoyUnity;
using UnityEngine;
using Zenject;

namespace ValviNia.Ads
{
    public class VideoAds : IInitializable, IDisposable, ITickable
    {
        public const string PLUGIN_NAME = "TapJoy";
        private const string PLACEMENT_NAME = "ValviNia_video";

        private static TJPlacement _placement;

        private bool _wasReady;
        private string _sdkKey;

        public VideoAds([InjectOptional(Id = "sdkKey")] string sdkKey)
        {
            // A missing key becomes an empty string, so Tapjoy.Connect never receives null.
            _sdkKey = string.IsNullOrEmpty(sdkKey) ? string.Empty : sdkKey;
        }

        public static bool Ready
        {
            get
            {
                // The Windows editor always reports ready, so ad flows can run without the SDK.
                return Application.platform == RuntimePlatform.WindowsEditor ||
                       _placement != null && _placement.IsContentAvailable();
            }
        }

        public static event Action OnReady;

        /// <summary>
        /// Holds a single pending callback; a second Show replaces the first caller's callback.
        /// </summary>
        private static event Action<bool> AfterShowCallback;

        public static void Show(Action<bool> callback)
        {
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                if (callback != null)
                {
                    callback.Invoke(true);
                }

                return;
            }

            if (_placement == null || !_placement.IsContentAvailable())
            {
                if (_placement != null)
                {
                    // Requests content so that a later Show can succeed, while this caller is told
                    // false immediately.
                    _placement.RequestContent();
                }

                if (callback != null)
                {
                    callback.Invoke(false);
                }

                return;
            }

            AfterShowCallback = callback;
            _placement.ShowContent();
        }

        public void Initialize()
        {
            Tapjoy.OnConnectSuccess += OnTapjoyConnect;
            TJPlacement.OnVideoStart += OnVideoStart;
            TJPlacement.OnVideoComplete += OnVideoComplete;
            TJPlacement.OnVideoError += OnVideoError;

            Tapjoy.Connect(_sdkKey);
        }

        public void Dispose()
        {
            Tapjoy.OnConnectSuccess -= OnTapjoyConnect;
            TJPlacement.OnVideoStart -= OnVideoStart;
            TJPlacement.OnVideoComplete -= OnVideoComplete;
            TJPlacement.OnVideoError -= OnVideoError;
        }

        public void Tick()
        {
            // _wasReady is never reset, so OnReady fires at most once per instance.
            if (_wasReady || !Ready)
            {
                return;
            }

            _wasReady = true;

            if (OnReady != null)
            {
                OnReady.Invoke();
            }
        }

        private void OnVideoStart(TJPlacement placement)
        {
            // Starts loading the next video while the current one plays.
            _placement.RequestContent();
        }

        private void OnTapjoyConnect()
        {
            // The placement is created only after a successful connect, so Show and Ready treat
            // earlier calls as not loaded.
            _placement = TJPlacement.CreatePlacement(PLACEMENT_NAME);
            _placement.RequestContent();
        }

        private void OnVideoError(TJPlacement placement, string error)
        {
            Debug.Log("Tapjoy error = " + error);

            if (AfterShowCallback != null)
            {
                AfterShowCallback.Invoke(false);
            }
        }

        private void OnVideoComplete(TJPlacement placement)
        {
            if (AfterShowCallback != null)
            {
                AfterShowCallback.Invoke(true);
            }

            // Cleared so that a later completion cannot invoke this caller again.
            AfterShowCallback = null;
        }
    }
}
