using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace ValviNia.Analytics.Tracker
{
    /// <summary>
    /// PlayerPrefs kept in memory: values are stored as strings and reach PlayerPrefs on Flush.
    /// A deleted key is held as null until then.
    /// </summary>
    public static class CachedPlayerPrefs
    {
        private static readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        private static readonly HashSet<string> Changed = new HashSet<string>();

        public static string GetString(string key)
        {
            return Read(key) ?? string.Empty;
        }

        public static int GetInt(string key)
        {
            int value;
            int.TryParse(Read(key), out value);
            return value;
        }

        public static bool HasKey(string key)
        {
            return Read(key) != null;
        }

        public static void SetString(string key, string value)
        {
            Write(key, value);
        }

        public static void SetInt(string key, int value)
        {
            Write(key, value.ToString());
        }

        public static void SetBool(string key, bool value)
        {
            Write(key, value.ToString());
        }

        public static void SetLong(string key, long value)
        {
            Write(key, value.ToString());
        }

        public static void SetFloat(string key, float value)
        {
            Write(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void DeleteKey(string key)
        {
            Write(key, null);
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Changed.Clear();
            PlayerPrefs.DeleteAll();
        }

        public static void Flush()
        {
            foreach (var key in Changed)
            {
                if (Values[key] == null)
                    PlayerPrefs.DeleteKey(key);
                else
                    PlayerPrefs.SetString(key, Values[key]);
            }
            Changed.Clear();
            PlayerPrefs.Save();
        }

        private static string Read(string key)
        {
            string value;
            if (!Values.TryGetValue(key, out value))
            {
                Values[key] = value = PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : null;
            }
            return value;
        }

        private static void Write(string key, string value)
        {
            Values[key] = value;
            Changed.Add(key);
        }
    }
}
