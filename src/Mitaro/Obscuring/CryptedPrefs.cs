/*
 * Holds every stored key and value in an in-memory dictionary and saves the whole table as one
 * encrypted JSON string under a single PlayerPrefs key. The static constructor loads that string,
 * or on first launch stores an encrypted empty table. Setters and deletes only change memory and
 * clear Flushed, and Flush writes back to PlayerPrefs. LoadCloud can replace both the saved string
 * and the in-memory table with data from cloud save, then raises CloudLoadDone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ValviNia.Data.JSON;
using UnityEngine;
using ValviNia.GPGS;

namespace Mitaro.Obscuring
{
    public static class CryptedPrefs
    {
        private static bool _init;
        public static bool Flushed { get; private set; }
        public static bool CloudLoaded { get; private set; }
        public static event Action CloudLoadDone;
        /// <summary>
        /// The single PlayerPrefs entry that holds the encrypted table.
        /// </summary>
        private const string PLAYER_PREFS_KEY = "a===@c34";
        /// <summary>
        /// Values are kept as strings; typed getters parse them when called.
        /// </summary>
        private static Dictionary<string, string> _playerPrefs = new Dictionary<string, string>();

        static CryptedPrefs()
        {
            if (!PlayerPrefs.HasKey(PLAYER_PREFS_KEY))
            {
                // On first launch, an empty encrypted table is stored.
                Flush(Crypting.Encrypt(Serialized), true);
                // _init is set only after the first Flush, so a non-forced Flush called during
                // static setup does nothing.
                _init = true;
                return;
            }
            Read();
            _init = true;
        }

        public static void LoadCloud()
        {
            // Initialize, Authenticate and CloudSave.Load are chained through callbacks. If
            // authentication fails, CloudLoaded stays false and CloudLoadDone isn't raised.
            Services.Initialize(() => 
            {
                Services.Authenticate((success) => 
                {
                    if (success)
                    {
                        CloudSave.Load((time, serialized) =>
                        {
                            if (!string.IsNullOrEmpty(serialized))
                            {
                                // The cloud value is expected to be in the same encrypted form as
                                // the local entry: it is saved unchanged and then decrypted by
                                // Read.
                                Flush(serialized, true);
                                Read(serialized);
                            }
                            CloudLoaded = true;
                            if (CloudLoadDone != null)
                            {
                                CloudLoadDone();
                            }
                        });
                    }
                }, true);
            });
        }

        public static void Read(string data = "")
        {
            _playerPrefs.Clear();
            // With no argument, the table is reloaded from PlayerPrefs; otherwise the given
            // encrypted string is used. Either way, the current contents are discarded first.
            var decrypted = Crypting.Decrypt(string.IsNullOrEmpty(data) ? PlayerPrefs.GetString(PLAYER_PREFS_KEY) : data);
            var json = new JSON(decrypted);
            foreach (var field in json.fields)
            {
                // Values that aren't strings in the JSON become null here.
                _playerPrefs.Add(field.Key, field.Value as string);
            }
        }

        public static void SetString(string key, string value)
        {
            // Marks the table as changed so the next Flush writes it.
            _playerPrefs[key] = value;
            Flushed = false;
        }

        public static string GetString(string key)
        {
            // Throws KeyNotFoundException for a missing key; call HasKey first.
            return _playerPrefs[key];
        }

        public static void SetFloat(string key, float value)
        {
            // Uses the invariant culture so that the decimal point is the same on every device;
            // GetFloat parses with it too.
            _playerPrefs[key] = value.ToString(CultureInfo.InvariantCulture);
            Flushed = false;
        }

        public static float GetFloat(string key)
        {
            return float.Parse(_playerPrefs[key], CultureInfo.InvariantCulture);
        }

        public static void SetInt(string key, int value)
        {
            _playerPrefs[key] = value.ToString();
            Flushed = false;
        }

        public static int GetInt(string key)
        {
            // Parses what SetInt stored; throws if the key is missing or the value isn't an
            // integer.
            return int.Parse(_playerPrefs[key]);
        }

        public static bool HasKey(string key)
        {
            return _playerPrefs.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            // Deleting a missing key leaves Flushed unchanged.
            if (!_playerPrefs.ContainsKey(key))
                return;
            
            _playerPrefs.Remove(key);
            Flushed = false;
        }

        public static void DeleteAll()
        {
            _playerPrefs.Clear();
            Flushed = false;
        }

        /// <summary>
        /// Builds a JSON object from the current table each time it is read. Flush encrypts it, and
        /// Serialized can be passed to Crypting.Encrypt to get the stored form.
        /// </summary>
        public static string Serialized
        {
            get
            {
                var json = new JSON();
                foreach (var pair in _playerPrefs)
                {
                    json.fields.Add(pair.Key, pair.Value);
                }
                return json.Serialized;
            }
        }

        public static void Flush()
        {
            // Skips the write when nothing has changed since the last flush.
            if (Flushed)
            {
                return;
            }
            
            PlayerPrefs.SetString(PLAYER_PREFS_KEY, Crypting.Encrypt(Serialized));
            PlayerPrefs.Save();
            Flushed = true;
        }

        /// <summary>
        /// Stores an already encrypted string. Without force, it does nothing before static setup
        /// has finished or while the table is unchanged.
        /// </summary>
        public static void Flush(string encrypted, bool force = false)
        {
            if (!force)
            {
                if (!_init || Flushed)
                {
                    return;
                }
            }

            PlayerPrefs.SetString(PLAYER_PREFS_KEY, encrypted);
            PlayerPrefs.Save();
            Flushed = true;
        }
    }
}
