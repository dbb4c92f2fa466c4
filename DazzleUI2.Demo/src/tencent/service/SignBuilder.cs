/*
 * Computes a Base64 HMAC-SHA1 signature over a request URL with its scheme removed, prefixed with
 * the HTTP method for http and https URLs. The GET and POST entry points share createSign, which
 * also stores the signed string on the request.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace DazzleUI2.Demo.tencent.service
{
    class SignBuilder
    {
        private static string SIGN_TYPE = "HmacSHA1";

        internal static string createGetSign(string serverUrl, string secretKey, SpeechRecognitionRequest request)
        {
            return createSign(serverUrl, secretKey, "GET", request);
        }
        private static string createSign(string serverUrl, string secretKey, string requestType,
                         SpeechRecognitionRequest request)
        {
            validateRequestType(requestType);
            string tmp = serverUrl.ToLower();
            int schemeIndex = 0;
            string strToBeEncoded = serverUrl;
            if (tmp.Contains("https://"))
            {
                schemeIndex = 8;
                strToBeEncoded = requestType + serverUrl.Substring(schemeIndex);
            }
            if (tmp.Contains("http://"))
            {
                schemeIndex = 7;
                strToBeEncoded = requestType + serverUrl.Substring(schemeIndex);
            }
            if (tmp.Contains("ws://"))
            {
                schemeIndex = 5;
                strToBeEncoded = serverUrl.Substring(schemeIndex);
            }
            if (tmp.Contains("wss://"))
            {
                schemeIndex = 6;
                strToBeEncoded = serverUrl.Substring(schemeIndex);
            }
            if (request != null)
            {
                request.strToBeEncoded = strToBeEncoded;
            }
            return base64_hmac_sha1(strToBeEncoded, secretKey);
        }
        internal static string createPostSign(string url, string secretKey, SpeechRecognitionRequest asrRequest)
        {
            return createSign(url, secretKey, "POST", asrRequest);
        }
        private static string base64_hmac_sha1(string strToBeEncoded, String secretKey)
        {
            try
            {
                // The secret key's UTF-8 bytes are the HMAC key; the 20-byte digest becomes a
                // 28-character Base64 string.
                HMACSHA1 hmac = new HMACSHA1();
                hmac.Key = Encoding.UTF8.GetBytes(secretKey);
                byte[] buff = Encoding.UTF8.GetBytes(strToBeEncoded);
                return Convert.ToBase64String(hmac.ComputeHash(buff));
            }
            catch (Exception)
            {
                // Any failure yields an empty signature rather than an exception.
                return "";
            }
        }
        private static void validateRequestType(string requestType)
        {

            // The match is case-sensitive: "post" is rejected like any other value.
            if ("GET".Equals(requestType) || "POST".Equals(requestType))
            {
                return;
            }
            throw new Exception("Unsupported request type: " + requestType + ", must be: GET or POST");
        }
    }
}
