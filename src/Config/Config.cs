/*
 * ScriptableObject holding build settings: version string and code, build type, and developer and
 * feature flags. BuildFolder is not stored in the asset; it is read from and written to
 * PlayerPrefs under a fixed key, and it is empty when that key is unset.
 */
using UnityEngine;

namespace ValviNia.Config
{
    public class Config : ScriptableObject
    {
        public string BundleVersion = string.Empty;
        public int BundleVersionCode;

        public Build BuildType;

        public enum Build { Test, Release }

        public bool Developer;
        public bool TutorEnabled = true;
        public bool SyncGoogle = true;

        public string BuildFolder
        {
            get { return PlayerPrefs.HasKey("DefaultBuildLocation") ? PlayerPrefs.GetString("DefaultBuildLocation") : string.Empty; }
            set { PlayerPrefs.SetString("DefaultBuildLocation", value); }
        }
    }
}
