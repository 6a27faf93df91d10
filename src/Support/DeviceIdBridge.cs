/*
 * Component wrapping a Java plugin object that supplies device identifiers on Android. Initialize
 * creates the object and hands it this component's name and GetIDCallback as the reply target.
 * Getidfv_gadid stores the caller's callback, which GetIDCallback later invokes. When the Java
 * object is missing or a call throws, results fall back to Unity's device unique identifier or an
 * empty string.
 */
using System;
using UnityEngine;

namespace ValviNia.Support
{
    public class DeviceIdBridge : MonoBehaviour
    {
        private AndroidJavaObject _javaObject;
        private Action<string> _callback;

        public void Initialize()
        {
            try
            {
                _javaObject = new AndroidJavaObject("com.brileren.plugins.UnityIdBridge");
                _javaObject.Call("Init", "DeviceIdBridge", "GetIDCallback");
            }
            catch
            {
                
            }
        }

        public void Getidfv_gadid(Action<string> callback)
        {
            try
            {
                // Only the latest callback is kept, and it replaces any earlier pending one.
                _callback = callback;
                _javaObject.Call("TakeId");
            }
            catch
            {
                callback?.Invoke(SystemInfo.deviceUniqueIdentifier);
            }
        }

        public void GetIDCallback(string id)
        {
            if (_callback != null)
            {
                // A null or empty reply also falls back to SystemInfo.deviceUniqueIdentifier.
                if (!string.IsNullOrEmpty(id))
                {
                    _callback(id);
                }
                else
                {
                    _callback(SystemInfo.deviceUniqueIdentifier);
                }
            }
        }

        public void Dispose()
        {
            _javaObject?.Dispose();
        }

        public string GetAndroidID()
        {
            try
            {
                return _javaObject.Call<string>("GetAndroidID");
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
