/*
 * Encrypts UTF-8 text to base64 and decrypts it back, using DES in CBC mode with PKCS7 padding.
 * Create builds the same cipher for both directions from one key string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ralrinia.Utils
{
    /// <summary>
    /// DES 加解密（8 字符密钥，密钥兼作 iv），base64 文本
    /// </summary>
    public class DesUtil
    {
        public static string Encrypt(string text, string key)
        {
            using (DES des = Create(key))
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string Decrypt(string text, string key)
        {
            using (DES des = Create(key))
            {
                byte[] data = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        private static DES Create(string key)
        {
            DES des = DES.Create();
            // The key must be exactly 8 UTF-8 bytes, or the setter throws. The same 8 bytes then
            // fill the IV, which is also 8 bytes for DES.
            des.Key = Encoding.UTF8.GetBytes(key);
            des.IV = des.Key;
            des.Mode = CipherMode.CBC;
            des.Padding = PaddingMode.PKCS7;
            return des;
        }
    }
}
