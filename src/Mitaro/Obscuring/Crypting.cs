/*
 * Packs a string into the stored form used by CryptedPrefs: a fresh random IV string followed by
 * its AES Base64 ciphertext. Decrypt splits that prefix off and uses it as the IV.
 */
using System;
using Mitaro;
using Mitaro.Obscuring;
using UnityEngine;

namespace Mitaro.Obscuring
{
    public static class Crypting
    {
        public static string Decrypt(string encrypted)
        {
            // The first AES.IV_KEY_LENGTH characters are the IV, and the rest is the Base64
            // ciphertext. A string shorter than that prefix makes Substring throw.
            return AES.Decrypt(encrypted.Substring(AES.IV_KEY_LENGTH), encrypted.Substring(0, AES.IV_KEY_LENGTH));
        }

        public static string Encrypt(string str, Action callback = null)
        {
            var ivKey = AES.GetIvKey();
            var encrypted = ivKey + AES.Encrypt(str, ivKey);
            if (callback != null)
            {
                // The callback runs synchronously once the value is encrypted, before it is
                // returned.
                callback();
            }
            return encrypted;
        }
    }
}
