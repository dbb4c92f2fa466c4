/*
 * Builds the query string for the realtime transcription handshake. The timestamp comes from the
 * current UTC clock, so each call signs a new value.
 */
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace DazzleUI2.Demo.util
{
    public static class IFlyAuthorizationUtil
    {
        /// <summary>
        /// 实时转写的握手参数 "?appid=..&amp;ts=..&amp;signa=.."：signa = Base64(HmacSHA1(MD5(appid + ts), secretKey))，
        /// MD5 为 32 位小写十六进制，ts 为 Unix 秒。
        /// </summary>
        public static string getHandShakeParams(string appId, string secretKey)
        {
            string ts = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            string md5;
            using (MD5 m = MD5.Create())
            {
                // Hashes appId followed by ts; for example, appId abc with ts 100 hashes the
                // string abc100.
                md5 = string.Concat(m.ComputeHash(Encoding.UTF8.GetBytes(appId + ts)).Select(b => b.ToString("x2")));
            }
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(secretKey)))
            {
                string signa = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(md5)));
                // Only signa is URL-encoded, since Base64 can contain + / and =; appId and ts are
                // inserted as they are.
                return "?appid=" + appId + "&ts=" + ts + "&signa=" + WebUtility.UrlEncode(signa);
            }
        }
    }
}
