/*
 * Calls the iFlytek OCR web API for one image and turns the JSON reply into paragraph text. post
 * signs each request with a checksum over the API key, the current time and the parameters. parse
 * rebuilds the text from the returned blocks and lines.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using DazzleUI2.Demo.config;
using DazzleUI2.Demo.ifly.ocr.model;
using Newtonsoft.Json.Linq;

namespace DazzleUI2.Demo.ifly.ocr
{
    public static class IFlyOcrUtil
    {
        /// <summary>
        /// 表单 image=Base64(图片)，请求头 X-Appid、X-CurTime（Unix 秒）、X-Param（Base64 的业务参数 JSON）、
        /// X-CheckSum = MD5(apiKey + X-CurTime + X-Param)，32 位小写。
        /// </summary>
        internal static string post(string url, string imagePath)
        {
            // Read once because the same value must appear both in the header and in the checksum.
            string curTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            // The business parameters are fixed: Chinese plus English, and no location data.
            string param = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"language\":\"cn|en\",\"location\":\"false\"}"));
            string checkSum;
            using (MD5 md5 = MD5.Create())
            {
                // "x2" gives two lowercase hex digits per byte, so the MD5 becomes 32 characters.
                checkSum = string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["ocr_api_key"] + curTime + param)).Select(b => b.ToString("x2")));
            }
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers.Add("X-Appid", ConfigMy.ocr_x_appid);
                client.Headers.Add("X-CurTime", curTime);
                client.Headers.Add("X-Param", param);
                client.Headers.Add("X-CheckSum", checkSum);
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded; charset=utf-8";
                // Base64 can contain + / and =, so it is URL-encoded before going into the form
                // body.
                return client.UploadString(url, "image=" + WebUtility.UrlEncode(Convert.ToBase64String(File.ReadAllBytes(imagePath))));
            }
        }

        /// <summary>
        /// 取 data.block[].line[] 的文字，一行一段；code 不为 "0" 时抛出服务的 desc。
        /// </summary>
        public static Data parse(string json)
        {
            JObject reply = JObject.Parse(json);
            // A non-"0" code throws both the code and desc, and no data is parsed.
            if (!"0".Equals((string)reply["code"]))
            {
                throw new Exception(reply["code"] + " " + reply["desc"]);
            }
            Data data = new Data();
            // Each line joins its words' content with nothing between them, and lines are
            // separated by a blank line: lines "ab" and "c" give "ab\r\n\r\nc".
            data.dataStr = string.Join("\r\n\r\n", reply.SelectTokens("data.block[*].line[*]")
                .Select(l => string.Concat(l.SelectTokens("word[*].content").Select(w => (string)w))));
            return data;
        }
    }
}
