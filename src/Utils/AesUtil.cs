/*
 * Encrypts UTF-8 text to base64 and decrypts it back, using AES with PKCS7 padding. Create builds
 * the same cipher setup for both directions from the key and iv strings.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ralrinia.Utils
{
    /// <summary>
    /// AES 加解密（密钥 16 字符为 AES-128），base64 文本；iv 为空时用 ECB
    /// </summary>
    public class AesUtil
    {
        public static string Encrypt(string text, string key, string iv)
        {
            using (Aes aes = Create(key, iv))
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string Decrypt(string text, string key, string iv)
        {
            using (Aes aes = Create(key, iv))
            {
                byte[] data = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        private static Aes Create(string key, string iv)
        {
            Aes aes = Aes.Create();
            // The key length in UTF-8 bytes decides the AES size. Only 16, 24 or 32 bytes are
            // accepted, and any other length makes the setter throw. A multi-byte character counts
            // as several bytes.
            aes.Key = Encoding.UTF8.GetBytes(key);
            aes.Padding = PaddingMode.PKCS7;
            if (iv.Length == 0)
            {
                aes.Mode = CipherMode.ECB;
            }
            else
            {
                aes.Mode = CipherMode.CBC;
                // In CBC mode the iv must be 16 UTF-8 bytes, the AES block size, or the setter
                // throws.
                aes.IV = Encoding.UTF8.GetBytes(iv);
            }
            return aes;
        }
    }
}
