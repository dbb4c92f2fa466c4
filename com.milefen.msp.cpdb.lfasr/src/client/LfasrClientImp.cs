using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using com.alibaba.fastjson;
using com.milefen.msp.cpdb.lfasr.http;
using com.milefen.msp.cpdb.lfasr.model;

namespace com.milefen.msp.cpdb.lfasr.client
{
    /// <summary>
    /// The long-audio transcription service as seen by a caller: its addresses and the resume folder
    /// come from lfasr.properties in the program's folder; a task's progress and result are asked for
    /// with the caller's app id and secret key.
    /// </summary>
    public class LfasrClientImp : java.lang.Object
    {
        public static string SERV_UPLOAD_URL_VAL;
        public static string SERV_MERGE_URL_VAL;
        public static string SERV_PROGRESS_URL_VAL;
        public static string SERV_RESULT_URL_VAL;
        /// <summary>Folder of the resume files, <c>&lt;folder&gt;/&lt;task id&gt;.dat</c>.</summary>
        public static string SERV_STORE_PATH_VAL;

        private string app_id;
        private string secret_key;

        static LfasrClientImp()
        {
            Dictionary<string, string> props = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "lfasr.properties")))
            {
                int eq = line.IndexOf('=');
                if (!line.StartsWith("#") && eq > 0)
                {
                    props[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            SERV_UPLOAD_URL_VAL = props["upload_url"];
            SERV_MERGE_URL_VAL = props["merge_url"];
            SERV_PROGRESS_URL_VAL = props["progress_url"];
            SERV_RESULT_URL_VAL = props["result_url"];
            SERV_STORE_PATH_VAL = props["store_path"];
        }

        public LfasrClientImp(string app_id, string secret_key)
        {
            this.app_id = app_id;
            this.secret_key = secret_key;
        }

        /// <summary>The task's progress; on success <c>data</c> is a ProgressStatus as JSON.</summary>
        public virtual Message getProgress(string task_id)
        {
            return (Message)JSON.parseObject(HttpUtil.post(SERV_PROGRESS_URL_VAL, getSignedParams(app_id, secret_key, task_id)), ikvm.@internal.ClassLiteral<Message>.Value);
        }

        /// <summary>The task's transcript in <c>data</c> once the service has finished it.</summary>
        public virtual Message getResult(string task_id)
        {
            return (Message)JSON.parseObject(HttpUtil.post(SERV_RESULT_URL_VAL, getSignedParams(app_id, secret_key, task_id)), ikvm.@internal.ClassLiteral<Message>.Value);
        }

        /// <summary>
        /// app_id, ts (seconds), signa = Base64(HmacSHA1(secret_key, MD5hex(app_id + ts))) and task_id,
        /// the fields every request to the service carries.
        /// </summary>
        public static java.util.HashMap getSignedParams(string app_id, string secret_key, string task_id)
        {
            string ts = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            string md5;
            using (MD5 m = MD5.Create())
            {
                md5 = System.BitConverter.ToString(m.ComputeHash(Encoding.UTF8.GetBytes(app_id + ts))).Replace("-", "").ToLowerInvariant();
            }
            string signa;
            using (HMACSHA1 h = new HMACSHA1(Encoding.UTF8.GetBytes(secret_key)))
            {
                signa = System.Convert.ToBase64String(h.ComputeHash(Encoding.UTF8.GetBytes(md5)));
            }
            java.util.HashMap map = new java.util.HashMap();
            map.put("app_id", app_id);
            map.put("ts", ts);
            map.put("signa", signa);
            map.put("task_id", task_id);
            return map;
        }
    }
}
