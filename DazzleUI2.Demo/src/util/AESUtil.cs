/*
 * Decrypts Base64 text with AES in ECB mode and PKCS7 padding, using the UTF-8 bytes of key
 * directly as the AES key. AESPW is read from appSettings once, when the class is first used.
 */
using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace DazzleUI2.Demo.util
{
    /// <summary>
    /// 解密后台下发的充值卡字段（Base64 的 AES/ECB/PKCS7 密文）；密钥 AESPW 取自 App.config
    /// </summary>
    public static class AESUtil
    {
        public static string AESPW = ConfigurationManager.AppSettings["AESPW"] ?? "";

        public static string AesDecrypt(string cipherText, string key)
        {
            using (Aes aes = Aes.Create())
            {
                // The key must be 16, 24 or 32 bytes after UTF-8 encoding; any other length makes
                // the Key assignment throw.
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.PKCS7;
                byte[] data = Convert.FromBase64String(cipherText);
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
