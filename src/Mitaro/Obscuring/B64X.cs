using System;
using System.Text;

namespace Mitaro.Obscuring
{
    /// <summary>
    /// Base64-inspired encoding scheme with simple xor obfuscation. 
    /// </summary>
    public static class B64X
    {
        /// <summary>
        /// Байтовый массив для обплевывания нашей операции ксором
        /// </summary>
        public static byte[] Key = Guid.NewGuid().ToByteArray();
        
        // Encode string value into Base64X format using encryption key.
        public static string Encode(string value)
        {
            // XOR is its own inverse, so Decode runs the same Encode pass again.
            return Convert.ToBase64String(Encode(Encoding.UTF8.GetBytes(value), Key));
        }
		
        // Decode from Base64X encoded string into ready-to-use string value using encryption key.
        public static string Decode(string value)
        {
            return Encoding.UTF8.GetString(Encode(Convert.FromBase64String(value), Key));
        }

        // Encode string value into Base64X format using encryption key.
        public static string Encrypt(string value, string key)
        {
            return Convert.ToBase64String(Encode(Encoding.UTF8.GetBytes(value), Encoding.UTF8.GetBytes(key)));
        }
		
        // Decode from Base64X encoded string into ready-to-use string value using encryption key.
        public static string Decrypt(string value, string key)
        {
            return Encoding.UTF8.GetString(Encode(Convert.FromBase64String(value), Encoding.UTF8.GetBytes(key)));
        }

        // Encode byte array data in place using encryption key.
        private static byte[] Encode(byte[] bytes, byte[] key)
        {
            for (int i = 0, j = 0;
                i < bytes.Length;
                i++)
            {
                bytes[i] ^= key[j];
                if (++j == key.Length)
                    j = 0;
            }
			
            return bytes;
        }
    }
}
