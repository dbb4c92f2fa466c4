// Stand-in for two helpers of the Aliyun API-gateway C# demo SDK (namespace aliyun_api_gateway_sdk.Util),
// which is not served: only the members DazzleUI2.Demo calls, written from their callers. Compiled into DazzleUI2.Demo as a linked file.
using System;
using System.Security.Cryptography;
using System.Text;

namespace aliyun_api_gateway_sdk.Util
{
    public static class MessageDigestUtil
    {
        /// <summary>Base64 of the MD5 of the text's UTF-8 bytes.</summary>
        public static string Base64AndMD5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }
    }

    public static class DateUtil
    {
        /// <summary>Milliseconds since 1970-01-01 UTC, as text.</summary>
        public static string ConvertDateTimeInt(DateTime time)
        {
            return new DateTimeOffset(time).ToUnixTimeMilliseconds().ToString();
        }
    }
}
