/*
 * A single stateless signing helper. Both the message and the secret are UTF-8 encoded before
 * hashing, so the same pair of strings always yields the same Base64 token.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace DazzleUI2.Demo.ifly.util
{
    public static class EncryptUtil
    {
        /// <summary>
        /// 语音听写的签名：以 secret 为密钥对 message 做 HMAC-SHA256，结果 Base64。
        /// </summary>
        public static string CreateToken(string message, string secret)
        {
            // The keyed hasher is created fresh for each call and disposed after one hash, so
            // nothing is shared between calls.
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(message)));
            }
        }
    }
}
