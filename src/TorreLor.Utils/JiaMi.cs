/*
 * EncryptDES turns text into UTF-8 bytes, runs them through Transform and returns Base64;
 * DecryptDES reverses each of those steps in the opposite order. Transform builds an 8-byte DES
 * key from the key string and uses it as both key and IV.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TorreLor.Utils
{
    /// <summary>DES encryption of local secrets (login name, lock password): Base64 of DES-CBC with key = IV.</summary>
    public static class JiaMi
    {
        /// <summary>The 8-character key the client encrypts its local settings with.</summary>
        public static string KeyWin { get { return "TorreLor"; } }

        public static string EncryptDES(string text, string key)
        {
            byte[] input = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(Transform(input, key, true));
        }

        /// <summary>
        /// Text that is not Base64 throws FormatException; a wrong key or altered data usually
        /// throws CryptographicException while the padding is checked.
        /// </summary>
        public static string DecryptDES(string text, string key)
        {
            return Encoding.UTF8.GetString(Transform(Convert.FromBase64String(text), key, false));
        }

        private static byte[] Transform(byte[] input, string key, bool encrypt)
        {
            // The key is padded with spaces or cut to 8 characters, so "ab" becomes "ab" plus six
            // spaces. Those characters must encode to exactly 8 UTF-8 bytes, which holds for
            // ASCII.
            byte[] k = Encoding.UTF8.GetBytes(key.PadRight(8).Substring(0, 8));
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            using (MemoryStream ms = new MemoryStream())
            {
                // Disposing the CryptoStream writes the final padded block, so ms is read only
                // after this using has closed.
                using (CryptoStream cs = new CryptoStream(ms, encrypt ? des.CreateEncryptor(k, k) : des.CreateDecryptor(k, k), CryptoStreamMode.Write))
                {
                    cs.Write(input, 0, input.Length);
                }
                return ms.ToArray();
            }
        }
    }
}
