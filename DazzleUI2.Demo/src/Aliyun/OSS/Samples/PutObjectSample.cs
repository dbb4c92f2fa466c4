/*
 * Wraps raw HTTP calls to object storage and to three transcription services. Every request goes
 * through Http, which runs the caller's header setup before writing the body. Sign computes the
 * HMAC-SHA1 Base64 value shared by the storage signature, the Dataplus signature and the lfasr
 * signa. An upload stores the file under a fresh random key, and PresignedUri turns that key into
 * a one-hour GET link that a service can fetch without credentials. Each get-result method polls
 * every ten seconds until it sees a success or failure status, and converts service sentences into
 * DataResult items with millisecond times.
 */
using DazzleUI2.Demo.util;
using MyTask.baidu;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Aliyun.OSS.Samples
{
    /// <summary>
    /// 上传到 OSS、生成签名地址，并向转写服务提交任务、等结果：
    /// 多领域模型走阿里云录音文件识别，中文/英文识别模型走讯飞录音文件转写，百度模型走百度音频文件转写
    /// </summary>
    public static class PutObjectSample
    {
        /// <summary>
        /// 存储空间的地址（App.config 的 oss_url，真实服务为 https://&lt;bucket&gt;.&lt;endpoint&gt;），上传、删除和签名地址都用它
        /// </summary>
        internal static string bucketUrl = ConfigurationManager.AppSettings["oss_url"] ?? "";
        /// <summary>
        /// Used only in the signed resource string as /bucketName/key; the request URL itself comes
        /// from bucketUrl.
        /// </summary>
        static readonly string bucketName = ConfigurationManager.AppSettings["oss_bucket"] ?? "";
        /// <summary>
        /// The key id travels in plain form in Authorization headers and presigned URLs, while the
        /// secret is only ever passed to Sign as the HMAC key.
        /// </summary>
        static readonly string accessKeyId = ConfigurationManager.AppSettings["ali_access_key_id"] ?? "";
        static readonly string accessKeySecret = ConfigurationManager.AppSettings["ali_access_key_secret"] ?? "";
        /// <summary>
        /// Submitting posts to this URL itself, and polling appends /taskId to it.
        /// </summary>
        internal static string nlsUrl = ConfigurationManager.AppSettings["ali_filetrans_url"] ?? "";
        /// <summary>
        /// The action name (upload or getResult) is appended to this base as a path segment.
        /// </summary>
        internal static string lfasrUrl = ConfigurationManager.AppSettings["lfasr_url"] ?? "";
        static readonly string lfasrAppId = ConfigurationManager.AppSettings["lfasr_appid"] ?? "";
        static readonly string lfasrSecretKey = ConfigurationManager.AppSettings["lfasr_secret_key"] ?? "";

        /// <summary>
        /// 上传文件，返回对象名；metadata 作为 x-oss-meta-* 头一起上传
        /// </summary>
        public static string PutObjectWithHeader(string fileToUpload, IDictionary<string, string> metadata)
        {
            // Thirty-two hex digits from a new GUID plus the source extension, so C:\x\a.mp3
            // becomes a random name ending in .mp3; uploading the same file twice stores two
            // separate objects.
            string key = Guid.NewGuid().ToString("N") + Path.GetExtension(fileToUpload);
            using (FileStream fs = File.OpenRead(fileToUpload))
            {
                // The stream must stay open until OssRequest returns, because Http reads its
                // Length and copies it without buffering.
                OssRequest("PUT", key, fs, metadata);
            }
            // Callers need this key later for PresignedUri and for DeleteObject.
            return key;
        }

        /// <summary>
        /// 一小时内有效的下载地址
        /// </summary>
        public static Uri PresignedUri(string key)
        {
            // Expiry as Unix seconds one hour ahead; UtcNow is required because the count starts
            // at the 1970 UTC epoch.
            string expires = ((long)(DateTime.UtcNow.AddHours(1) - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
            // The string to sign has the verb, an empty MD5 and content type, the expiry where a
            // date would go, then /bucket/key, matching a GET sent with no extra headers.
            string signature = Sign(accessKeySecret, "GET\n\n\n" + expires + "\n/" + bucketName + "/" + key);
            // The Base64 signature can contain + / and =, so it is escaped; the key is inserted as
            // it is.
            return new Uri(bucketUrl + "/" + key + "?OSSAccessKeyId=" + accessKeyId + "&Expires=" + expires + "&Signature=" + Uri.EscapeDataString(signature));
        }

        /// <summary>
        /// Signs and sends one storage request; a null body means no Content-Type and no request
        /// body, which is how DELETE is sent.
        /// </summary>
        internal static void OssRequest(string method, string key, Stream body, IDictionary<string, string> metadata)
        {
            // One timestamp feeds both the signed string and the Date header, so the two cannot
            // differ by a clock tick.
            DateTime now = DateTime.UtcNow;
            string type = body == null ? "" : "application/octet-stream";
            // Meta header names are lowercased and sorted ordinally to give a canonical order for
            // signing; {Title:y, Author:x} becomes x-oss-meta-author then x-oss-meta-title.
            var meta = (metadata ?? new Dictionary<string, string>()).Select(m => new KeyValuePair<string, string>("x-oss-meta-" + m.Key.ToLower(), m.Value)).OrderBy(m => m.Key, StringComparer.Ordinal).ToList();
            // The "r" format is the RFC 1123 form the Date header carries; each meta header adds
            // its own "name:value\n" line before the resource.
            string toSign = method + "\n\n" + type + "\n" + now.ToString("r") + "\n" + string.Concat(meta.Select(m => m.Key + ":" + m.Value + "\n")) + "/" + bucketName + "/" + key;
            Http(method, bucketUrl + "/" + key, body, req =>
            {
                req.Date = now;
                if (body != null) req.ContentType = type;
                // Headers go on in the order they were signed; they must be set here, before Http
                // opens the request stream.
                foreach (var m in meta) req.Headers[m.Key] = m.Value;
                req.Headers["Authorization"] = "OSS " + accessKeyId + ":" + Sign(accessKeySecret, toSign);
            });
        }

        /// <summary>
        /// 阿里云录音文件识别：提交，返回任务 id
        /// </summary>
        public static string sendFile(string appKey, string fileUrl, string userid)
        {
            return (string)Nls("POST", nlsUrl, JsonConvert.SerializeObject(new { app_key = appKey, oss_link = fileUrl }))["id"];
        }

        /// <summary>
        /// 等任务结束，取句子；第 pieceIndex 段（每段一小时）的时间加上段的起点
        /// </summary>
        public static List<DataResult> getResult(string taskId, int pieceIndex)
        {
            // There is no timeout: only SUCCEED or FAILED leaves the loop, and any other status
            // waits ten seconds and asks again.
            while (true)
            {
                JObject jo = Nls("GET", nlsUrl + "/" + taskId, null);
                string status = (string)jo["status"];
                if ("SUCCEED".Equals(status))
                {
                    // Each piece is one hour long, so piece n adds n × 3600000 ms; begin_time 1500
                    // in piece 2 becomes 7201500.
                    return jo["result"].Select(s => new DataResult { Bg = (int)s["begin_time"] + pieceIndex * 3600000, Ed = (int)s["end_time"] + pieceIndex * 3600000, Onebest = (string)s["text"] }).ToList();
                }
                if ("FAILED".Equals(status))
                {
                    // The whole reply goes into the message so that the service's failure details
                    // are kept.
                    throw new Exception(jo.ToString(Formatting.None));
                }
                Thread.Sleep(10000);
            }
        }

        /// <summary>
        /// Sends a JSON request signed in the Dataplus scheme; a null json means a GET with no
        /// body.
        /// </summary>
        static JObject Nls(string method, string url, string json)
        {
            DateTime now = DateTime.UtcNow;
            // The Content-MD5 value is Base64 of the raw MD5 of the UTF-8 body, and it is empty
            // when there is no body.
            string md5 = json == null ? "" : Convert.ToBase64String(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(json)));
            // The signed string lists verb, Accept, body MD5, Content-Type and date; the Accept
            // and Content-Type values must equal the headers set below.
            string signature = Sign(accessKeySecret, method + "\napplication/json\n" + md5 + "\napplication/json\n" + now.ToString("r"));
            return JObject.Parse(Http(method, url, json == null ? null : new MemoryStream(Encoding.UTF8.GetBytes(json)), req =>
            {
                req.Accept = "application/json";
                req.ContentType = "application/json";
                // The same now that was signed above; a second clock read could break the
                // signature.
                req.Date = now;
                req.Headers["Authorization"] = "Dataplus " + accessKeyId + ":" + signature;
            }));
        }

        /// <summary>
        /// 讯飞录音文件转写（外链方式）：提交，返回订单 id
        /// </summary>
        public static string sendFileDorbeMex(string modelName, string fileUrl, int seconds)
        {
            // Only the English model name selects en; every other model name, including unknown
            // ones, falls back to cn.
            string language = "通用英文识别模型".Equals(modelName) ? "en" : "cn";
            // fileName is the last path segment with the query dropped, so .../abc.mp3?Expires=...
            // gives abc.mp3; the full link is escaped because it carries its own query string.
            return (string)Lfasr("POST", "upload", "&fileName=" + Path.GetFileName(new Uri(fileUrl).AbsolutePath) + "&fileSize=1&duration=" + seconds + "&language=" + language + "&audioMode=urlLink&audioUrl=" + Uri.EscapeDataString(fileUrl))["orderId"];
        }

        public static List<DataResult> getResultDorbeMex(string taskId)
        {
            while (true)
            {
                JObject content = Lfasr("GET", "getResult", "&orderId=" + taskId + "&resultType=transfer");
                int status = (int)content["orderInfo"]["status"];
                // Status 4 ends the wait with the parsed result, -1 throws with failType, and any
                // other value keeps polling.
                if (status == 4)
                {
                    // orderResult is itself a JSON string; each lattice item's json_1best is
                    // another JSON string whose st holds bg, ed and rt[].ws[], and the text joins
                    // the first candidate cw[0].w of every word.
                    return JObject.Parse((string)content["orderResult"])["lattice"].Select(l => JObject.Parse((string)l["json_1best"])["st"])
                        .Select(st => new DataResult { Bg = (int)st["bg"], Ed = (int)st["ed"], Onebest = string.Concat(st["rt"].SelectMany(rt => rt["ws"]).Select(ws => (string)ws["cw"][0]["w"])) }).ToList();
                }
                if (status == -1)
                {
                    throw new Exception("failType " + content["orderInfo"]["failType"]);
                }
                Thread.Sleep(10000);
            }
        }

        /// <summary>
        /// ts is in Unix seconds; signa is the Base64 HMAC-SHA1, keyed by the secret, of the
        /// lowercase hex MD5 of appId followed by ts.
        /// </summary>
        static JObject Lfasr(string method, string action, string query)
        {
            string ts = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
            string md5 = BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(lfasrAppId + ts))).Replace("-", "").ToLower();
            string url = lfasrUrl + "/" + action + "?appId=" + lfasrAppId + "&ts=" + ts + "&signa=" + Uri.EscapeDataString(Sign(lfasrSecretKey, md5)) + query;
            // POST sends an empty stream so that Content-Length is 0, and every parameter travels
            // in the query string.
            JObject jo = JObject.Parse(Http(method, url, method == "POST" ? new MemoryStream() : null, null));
            // Any code other than 000000 throws descInfo; on success only the content object is
            // returned.
            if (!"000000".Equals((string)jo["code"]))
            {
                throw new Exception((string)jo["descInfo"]);
            }
            return (JObject)jo["content"];
        }

        /// <summary>
        /// 百度音频文件转写：按 Taskid 里的各任务依次等结果
        /// </summary>
        public static List<DataResult> getResultBaidu(VoiceFileInfo vfi)
        {
            List<DataResult> li = new List<DataResult>();
            // Taskid holds one or more ids separated by ';', and each is polled to completion in
            // turn; times are kept as the service returns them, with no offset added.
            foreach (string taskId in vfi.Taskid.Split(';'))
            {
                while (true)
                {
                    // Each query asks for a single id, so the first tasks_info entry is that task.
                    JToken task = AudioFileTranslate.Post("/rpc/2.0/aasr/v1/query", new { task_ids = new[] { taskId } })["tasks_info"][0];
                    string status = (string)task["task_status"];
                    if ("Success".Equals(status))
                    {
                        // res[0] is the first result text for the sentence; sentences from later
                        // ids are appended after earlier ones.
                        li.AddRange(task["task_result"]["detailed_result"].Select(r => new DataResult { Bg = (int)r["begin_time"], Ed = (int)r["end_time"], Onebest = (string)r["res"][0] }));
                        break;
                    }
                    if ("Failure".Equals(status))
                    {
                        // A failed id throws at once, and any ids after it are not queried.
                        throw new Exception((string)task["task_result"]["err_msg"]);
                    }
                    Thread.Sleep(10000);
                }
            }
            return li;
        }

        internal static string Sign(string key, string data)
        {
            // HMAC-SHA1 keyed with the UTF-8 key over the UTF-8 data, returned as Base64.
            return Convert.ToBase64String(new HMACSHA1(Encoding.UTF8.GetBytes(key)).ComputeHash(Encoding.UTF8.GetBytes(data)));
        }

        internal static string Http(string method, string url, Stream body, Action<HttpWebRequest> setup)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = method;
            // Setup runs before any body is written, because headers cannot be changed after
            // GetRequestStream.
            setup?.Invoke(req);
            if (body != null)
            {
                // Length is set first and write buffering is turned off so the body streams
                // straight out; this needs a body whose Length is known, as FileStream and
                // MemoryStream have.
                req.ContentLength = body.Length;
                req.AllowWriteStreamBuffering = false;
                using (Stream s = req.GetRequestStream())
                {
                    body.CopyTo(s);
                }
            }
            // GetResponse throws WebException for error status codes, so HTTP failures reach
            // callers as exceptions, not as returned text.
            using (WebResponse res = req.GetResponse())
            using (StreamReader sr = new StreamReader(res.GetResponseStream()))
            {
                return sr.ReadToEnd();
            }
        }
    }
}
