/*
 * Collects device facts into static fields at construction: the Android ID and device ID through
 * the bridge, and a root flag from file checks. AndroidId is read at once. DeviceId is set only
 * when the bridge's callback runs, which can be later, so it may still be null right after
 * construction. OsVersion reads the Android SDK level lazily and caches it.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace ValviNia.Support
{
    public class DeviceInfo
    {
        public static string AndroidId;
        public static string DeviceId;
        public static bool Root;
        
        private readonly DeviceIdBridge _idBridge;
        private static string _osVersion = string.Empty;

        public DeviceInfo(DeviceIdBridge idBridge)
        {
            _idBridge = idBridge;
            // Construction already runs Initialize, so calling it again repeats the bridge setup
            // and the checks.
            Initialize();
        }
        
        public static string OsVersion => GetOsVersion();

        public void Initialize()
        {
            _idBridge.Initialize();
            AndroidId = _idBridge.GetAndroidID();
            _idBridge.Getidfv_gadid(OnDeviceIdToken);
            DetectRoot();
        }

        private static bool CheckRoot()
        {
            // Platforms other than iPhone and Android keep this empty array, so Any returns false
            // and Root is false.
            var rootPaths = new string[] { };

            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:

                    rootPaths = new[]
                    {
                        "/Applications/Cydia.app",
                        "/private/var/lib/cydia",
                        "/private/var/tmp/cydia.log",
                        "/System/Library/LaunchDaemons/com.saurik.Cydia.Startup.plist",
                        "/usr/libexec/sftp-server",
                        "/usr/bin/sshd",
                        "/usr/sbin/sshd",
                        "/Applications/FakeCarrier.app",
                        "/Applications/SBSettings.app",
                        "/Applications/WinterBoard.app"
                    };

                    break;
                case RuntimePlatform.Android:

                    rootPaths = new[]
                    {
                        "/system/app/Superuser.apk",
                        "/sbin/su",
                        "/system/bin/su",
                        "/system/xbin/su",
                        "/data/local/xbin/su",
                        "/data/local/bin/su",
                        "/system/sd/xbin/su",
                        "/system/bin/failsafe/su",
                        "/data/local/su",
                        "/su/bin/su",
                    };

                    break;
            }

            // A single existing path is enough to report root.
            return rootPaths.Any(path => new FileInfo(path).Exists);
        }
        
        private static string GetOsVersion()
        {
            // Only a non-empty result is cached, so after a failed lookup each call tries again.
            if (!string.IsNullOrEmpty(_osVersion))
            {
                return _osVersion;
            }

            try
            {
                using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
                {
                    // Stores the integer API level as text; for example, 30 becomes "30".
                    _osVersion = version.GetStatic<int>("SDK_INT").ToString();
                }
            }
            catch (Exception)
            {
            }

            return _osVersion;
        }

        private void DetectRoot()
        {
            Root = CheckRoot();
        }

        private void OnDeviceIdToken(string id)
        {
            DeviceId = id;
        }
    }
}
