/*
 * Calls the Baidu audio file transcription API. createTask submits a file link, and Post sends any
 * JSON call with an OAuth access token that is fetched once and reused for the life of the
 * process. A reply that contains error_code becomes an exception, so callers only ever see
 * successful replies.
 */
using Aliyun.OSS.Samples;
using DazzleUI2.Demo.util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Configuration;
using System.IO;
using System.Text;

namespace MyTask.baidu
{
    /// <summary>
    /// 百度音频文件转写
    /// </summary>
    public static class AudioFileTranslate
    {
        internal static string url = ConfigurationManager.AppSettings["baidu_url"] ?? "";
        static readonly string apiKey = ConfigurationManager.AppSettings["baidu_api_key"] ?? "";
        static readonly string secretKey = ConfigurationManager.AppSettings["baidu_secret_key"] ?? "";
        /// <summary>
        /// Null until the first Post, which fills it in and keeps it for every later call.
        /// </summary>
        static string token;

        /// <summary>
        /// 以 16k 中文普通话（pid 80001）建任务，格式取地址里的扩展名，返回任务 id
        /// </summary>
        public static string createTask(string userid, string fileUrl, VoiceFileInfo vfi)
        {
            string format = Path.GetExtension(new Uri(fileUrl).AbsolutePath).TrimStart('.');
            return (string)Post("/rpc/2.0/aasr/v1/create", new { speech_url = fileUrl, format = format, pid = 80001, rate = 16000 })["task_id"];
        }

        internal static JObject Post(string path, object body)
        {
            if (token == null)
            {
                // The client credentials go in the query string, and the POST body is empty.
                token = (string)JObject.Parse(PutObjectSample.Http("POST", url + "/oauth/2.0/token?grant_type=client_credentials&client_id=" + apiKey + "&client_secret=" + secretKey, new MemoryStream(), null))["access_token"];
            }
            JObject jo = JObject.Parse(PutObjectSample.Http("POST", url + path + "?access_token=" + token, new MemoryStream(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body))), req => req.ContentType = "application/json"));
            if (jo["error_code"] != null)
            {
                throw new Exception((string)jo["error_msg"]);
            }
            return jo;
        }
    }
}
