/*
 * Sends audio chunks to the speech service by HTTP POST. Each chunk is signed by a backend that
 * returns a list of signed URLs keyed by chunk number. HttpPost stamps seq and end onto the shared
 * request, builds the query URL with SpeechRecognitionSignService, fetches the signature list
 * through GetSign when needed, and posts the bytes to the URL that list holds for that seq. The
 * list stays in signArr across calls on one instance, and each call overwrites fields of the
 * request passed to the constructor.
 */
using DazzleUI2.Demo.alibaba.api;
using DazzleUI2.Demo.tencent.model;
using DazzleUI2.Demo.tencent.service;
using DazzleUI2.Demo.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace DazzleUI2.Demo.tencent
{
    /// <summary>
    /// 腾讯的http格式语音接口
    /// </summary>
    class HttpUtilTencent
    {
        /// <summary>
        /// Endpoint and credential settings; AppId, httpUrl and secretId feed the query URL built
        /// in HttpPost.
        /// </summary>
        private AsrConfig asrConfig;
        /// <summary>
        /// Shared request object; its seq and end are overwritten on every HttpPost call before the
        /// URL is built.
        /// </summary>
        private SpeechRecognitionRequest asrRequest;
        private SpeechRecognitionSignService speechRecognitionSignService;

        /// <summary>
        /// 签名后的 URL 请求列表
        /// </summary>
        private Dictionary<int , SignTencent > signArr; 
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="asrConfig"></param>
        /// <param name="asrRequest"></param>
        public HttpUtilTencent(AsrConfig asrConfig, SpeechRecognitionRequest asrRequest)
        {
            this.asrConfig = asrConfig;
            this.asrRequest = asrRequest;

            // A fresh instance always has this field null, so each instance builds its own sign
            // service.
            if (speechRecognitionSignService == null)
            {
                speechRecognitionSignService = new SpeechRecognitionSignService();
            }
        }
        /// <summary>
        /// post方式向腾讯的http接口发送音频数据
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="seq"></param> 
        /// <param name="card"></param> 
        /// <returns></returns>
        public SpeechRecognitionResponse HttpPost( byte[] bytes , int seq , int end , RechargeCard card)
        { 
            // seq and end become query parameters, so they must be set before signWsUrl runs, or
            // the URL would carry the previous chunk's values.
            asrRequest.seq = seq;
            asrRequest.end = end;
            string serverUrl = speechRecognitionSignService.signWsUrl(asrConfig, asrRequest);
            // The backend list is fetched on the first call, again whenever it has no entry for
            // seq, and again for the final chunk (end == 1). For example, a list holding chunks 0
            // to 4 serves calls for 0 to 4 with no request, and a call with seq 5 triggers a new
            // fetch.
            if (signArr == null )
            { 
                string registerCode = DazzleUI2.Demo.Properties.Settings.Default.RegisterCode;
                // The card supplies projectid and secretid. The request timestamp is passed so the
                // backend gets the same value that is in the URL's query.
                signArr = GetSign(serverUrl , registerCode , end , seq , card.appId , card.secretKey, (long)asrRequest.timestamp);
            }
            SignTencent url = null;
            bool flag = signArr.ContainsKey(seq);
            if (!flag) {
                string registerCode = DazzleUI2.Demo.Properties.Settings.Default.RegisterCode;
                signArr = GetSign(serverUrl, registerCode, end, seq, card.appId, card.secretKey, (long)asrRequest.timestamp);
            }
            if (end == 1)
            {
                string registerCode = DazzleUI2.Demo.Properties.Settings.Default.RegisterCode;
                signArr = GetSign(serverUrl, registerCode, end, seq, card.appId, card.secretKey, (long)asrRequest.timestamp);
            }
            // A backend list with no entry for seq leaves nothing to sign this chunk with.
            if (!signArr.TryGetValue(seq, out url))
            {
                throw new Exception("后台没有返回分片 " + seq + " 的签名");
            }
            Console.WriteLine( seq );
            Console.WriteLine( url.url );
            // Posts with the URL and Authorization value from the backend list; the locally built
            // serverUrl is only input to GetSign.
            return HttpPost(url.url, url.sign, bytes);
        }

        /// <summary>
        /// 请求秘钥
        /// </summary> 
        private Dictionary<int, SignTencent> GetSign( string serverUrl , string registerCode , int end , int seq , string projectid , string secretid , long timestamp)
        {
            // Posts all parameters to the backend sign endpoint through ApiUtil.post and expects a
            // JSON array of SignTencent objects in reply.
            string url = @"/sign/signTencent";
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("serverUrl", serverUrl);
            param.Add("registerCode", registerCode);
            param.Add("end", end.ToString() );
            param.Add("seq", seq.ToString());
            param.Add("projectid", projectid );
            param.Add("secretid", secretid );
            param.Add("timestamp", timestamp.ToString());
            String post = ApiUtil.post(url, param);
            List<SignTencent> listData = JsonConvert.DeserializeObject<List<SignTencent>>(post);

            // Entries are keyed by their seq; a duplicate seq in the reply makes Add throw
            // ArgumentException, which reaches the HttpPost caller.
            Dictionary<int, SignTencent> result = new Dictionary<int, SignTencent>();
            foreach (SignTencent item in listData) {
                result.Add(item.seq, item);
            }
            return result; 
        }

      
        /// <summary>
        /// Sends the raw bytes as application/octet-stream with the sign as the Authorization
        /// header, then parses the UTF-8 JSON reply into a SpeechRecognitionResponse.
        /// </summary>
        private SpeechRecognitionResponse HttpPost(string url, string sign, byte[] bytes)
        {

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.Accept = "application/json";
                request.ContentType = "application/octet-stream";
                // Must match the number of bytes written below; HttpWebRequest throws if the
                // written count differs.
                request.ContentLength = bytes.Length;
                request.Headers.Add("Authorization", sign);
                // 33000 ms, that is 33 seconds, applied to GetRequestStream and GetResponse.
                request.Timeout = 33000;
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                }
                // A non-success HTTP status makes GetResponse throw WebException, which the catch
                // below passes on to the caller.
                HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse();
                using (StreamReader reader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8))
                {
                    return JsonConvert.DeserializeObject<SpeechRecognitionResponse>(reader.ReadToEnd());
                }
            }
            catch (Exception e)
            { 
                // Any failure reaches the caller; nothing is retried or turned into a response
                // object.
                throw e;
            } 
        }
    }





}
