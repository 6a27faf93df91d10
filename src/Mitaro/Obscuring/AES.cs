/*
 * Encrypts and decrypts data with AES in CBC mode and returns or accepts Base64 text. The key is
 * derived from a password and a salt, and the IV comes from a caller-supplied string. Each Encrypt
 * and Decrypt overload funnels into the one that takes a password and salt; the short overloads
 * pass the class's static values. GetIvKey makes a random 16-character IV string that callers
 * store next to the ciphertext, so Decrypt can be given the same IV later.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Mitaro.Obscuring
{
    public static class AES
    {
        private static string _saltKey = "SALT_KEY_PLACEHOLDER";
        private static string _password = "PASSWORD_PLACEHOLDER";
        /// <summary>
        /// Key size in bits, so _keyLength/8 gives 16 key bytes, which selects AES-128.
        /// </summary>
        private static int _keyLength = 128;
        /// <summary>
        /// The IV must be exactly one 16-byte cipher block. GetIvKey builds strings of this many
        /// ASCII characters, and their UTF-8 form is 16 bytes.
        /// </summary>
        public const int IV_KEY_LENGTH = 16;

        public static string Encrypt(byte[] value, string password, string saltKey, string ivKey)
        {
            // PBKDF2 via Rfc2898DeriveBytes with the library's default iteration count. The same
            // password and salt always give the same 16-byte key, and Decrypt relies on this.
            var rgbKey = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(saltKey)).GetBytes(_keyLength/8);
            RijndaelManaged rijndaelCipher = new RijndaelManaged
            {
                Mode = CipherMode.CBC,
                Padding = PaddingMode.Zeros
            };
            // The IV bytes are the UTF-8 encoding of ivKey. A string whose encoding isn't 16 bytes
            // makes CreateEncryptor throw.
            ICryptoTransform transform = rijndaelCipher.CreateEncryptor(rgbKey, Encoding.UTF8.GetBytes(ivKey));

            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(value, 0, value.Length);
                    // Writes the last block padded with zero bytes. Example: 20 input bytes give
                    // 32 bytes of ciphertext.
                    cryptoStream.FlushFinalBlock();
                    cryptoStream.Close();
                    memoryStream.Close();
                    // MemoryStream.ToArray still returns the buffered bytes after the stream is
                    // closed, so the result is read here after both Close calls.
                    return Convert.ToBase64String(memoryStream.ToArray());
                }
            }
        }

        public static string Encrypt(byte[] value, string ivKey)
        {
            return Encrypt(value, _password, _saltKey, ivKey);
        }

        public static string Encrypt(string value, string password, string saltKey, string ivKey)
        {
            return Encrypt(Encoding.UTF8.GetBytes(value), password, saltKey, ivKey);
        }

        public static string Encrypt(string value, string ivKey)
        {
            return Encrypt(value, _password, _saltKey, ivKey);
        }

        public static string Decrypt(string value, string password, string saltKey, string ivKey)
        {
            byte[] bytes = Convert.FromBase64String(value);
            var rgbKey = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(saltKey)).GetBytes(_keyLength/8);
            RijndaelManaged rijndaelCipher = new RijndaelManaged
            {
                Mode = CipherMode.CBC,
                Padding = PaddingMode.None
            };
            // Uses the same derived key and IV as Encrypt; decryption needs the IV string that was
            // used to encrypt.
            ICryptoTransform transform = rijndaelCipher.CreateDecryptor(rgbKey, Encoding.UTF8.GetBytes(ivKey));
            using (MemoryStream memoryStream = new MemoryStream(bytes))
            {
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Read))
                {
                    // With PaddingMode.None, the plaintext is as long as the ciphertext, so a
                    // buffer of the ciphertext's length can hold it.
                    var buffer = new byte[bytes.Length];
                    var readCount = cryptoStream.Read(buffer, 0, buffer.Length);
                    memoryStream.Close();
                    cryptoStream.Close();
                    // Removes the trailing zero bytes that zero padding added during encryption. A
                    // value that itself ended in NUL characters would lose them too.
                    return Encoding.UTF8.GetString(buffer, 0, readCount).TrimEnd("\0".ToCharArray());
                }
            }
        }

        public static string Decrypt(string value, string ivKey)
        {
            return Decrypt(value, _password, _saltKey, ivKey);
        }

        public static string GetIvKey()
        {   
            // Repeats the alphabet IV_KEY_LENGTH times and picks one random character from each
            // copy, which gives 16 characters.
            return new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789~{}@|abcdrfghijklmnopqrstuvwxyz",
                IV_KEY_LENGTH).Select(s => s[NextIndex(s.Length)]).ToArray());
        }

        private static int NextIndex(int max)
        {
            var buffer = new byte[4];
            _random.GetBytes(buffer);
            // Maps a random 32-bit value into the range 0..max-1. For example, 100 % 68 gives
            // index 32.
            return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)max);
        }

        private static RandomNumberGenerator _random = RandomNumberGenerator.Create();
    }
}
