// Stands in for the Tapjoy ads SDK (TapjoyUnity): connecting succeeds, every placement has a video,
// ShowContent reports the video started, then completed.
using System;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static event Action OnConnectSuccess;

        public static void Connect(string sdkKey)
        {
            OnConnectSuccess?.Invoke();
        }
    }

    public class TJPlacement
    {
        public static event Action<TJPlacement> OnVideoStart;
        public static event Action<TJPlacement> OnVideoComplete;
        public static event Action<TJPlacement, string> OnVideoError;

        private bool _available;

        public static TJPlacement CreatePlacement(string name) => new TJPlacement();

        public bool IsContentAvailable() => _available;

        public void RequestContent()
        {
            _available = true;
        }

        public void ShowContent()
        {
            _available = false;
            OnVideoStart?.Invoke(this);
            OnVideoComplete?.Invoke(this);
        }
    }
}
