/*
 * Keeps one instance of a data class T in step with a single CryptedPrefs entry. The constructor
 * works out the entry's key and the encryption setting from T's attributes. It then either loads
 * the stored value into a new T or stores the defaults. Write serializes Data through DataWriter,
 * and Read fills the same Data object through DataReader. When T's PrefsDataAttribute asks for it,
 * the JSON is stored as a random IV followed by AES ciphertext.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using ValviNia.Data.JSON;

namespace Mitaro.Obscuring
{
    public sealed class CryptedDataHolder<T> : ICryptedDataHolder where T : new()
    {
        public T Data;

        private Type _cachedType;
        private string _keyName;
        private bool _isObscured;
        private DataWriter<T> _dataWriter;
        private DataReader<T> _dataReader;

        /// <summary>
        /// _cachedType is assigned first because GetPrefsKey and IsObscured read it. The reader and
        /// writer are bound to this Data instance, so replacing Data afterwards would detach them.
        /// </summary>
        public CryptedDataHolder()
        {
            _cachedType = typeof(T);
            Data = new T();
            _keyName = GetPrefsKey();
            _isObscured = IsObscured();
            _dataWriter = new DataWriter<T>(Data);
            _dataReader = new DataReader<T>(Data);
            
            // A missing key means first use, so the fresh defaults are stored at once; later Read
            // calls then find the key.
            if (CryptedPrefs.HasKey(_keyName))
            {
                Read();
            }
            else
            {
                Write();
            }
        }

        public void Write()
        {
            if (!_isObscured)
            {
                CryptedPrefs.SetString(_keyName, _dataWriter.GetSerializedJson());
            }
            else
            {
                // A new IV is made for each write and stored as the first AES.IV_KEY_LENGTH
                // characters of the value, which is the layout Read takes apart.
                var ivKey = AES.GetIvKey();
                CryptedPrefs.SetString(_keyName, ivKey + AES.Encrypt(_dataWriter.GetSerializedJson(), ivKey));
            }
        }

        public void Read()
        {
            var encoded = CryptedPrefs.GetString(_keyName);
            if (!_isObscured)
            {
                _dataReader.ReadFromJson(new JSON(encoded));
            }
            else
            {
                // The IV is the prefix of AES.IV_KEY_LENGTH characters that Write stores.
                var ivkey = encoded.Substring(0, AES.IV_KEY_LENGTH);
                encoded = encoded.Substring(AES.IV_KEY_LENGTH);
                var decodedString = AES.Decrypt(encoded, ivkey);
                _dataReader.ReadFromJson(new JSON(decodedString));
            }
        }
        
        #region Private
        
        private PrefsDataAttribute GetSettingsAttribute()
        {
            // Searches inherited attributes too; with no PrefsDataAttribute the result is null and
            // the record is stored unencrypted.
            var customAttributes = _cachedType.GetCustomAttributes(typeof (PrefsDataAttribute), true);
            return customAttributes.FirstOrDefault() as PrefsDataAttribute;
        }

        private string GetPrefsKey()
        {
            // Uses the type's name, or the attribute's custom name or id, as the CryptedPrefs key.
            return _cachedType.GetPrefsKey();
        }

        private bool IsObscured()
        {
            var settingsAttribute = GetSettingsAttribute();
            return settingsAttribute != null && settingsAttribute.IsObscured;
        }

        #endregion
    }
}
