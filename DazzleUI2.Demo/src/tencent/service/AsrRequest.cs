/*
 * Holds the query parameters for one recognition request, with defaults set in the constructor;
 * SpeechRecognitionSignService turns these properties into the signed URL's query.
 */
using System;
using System.Collections.Generic;

namespace DazzleUI2.Demo.tencent.service
{
    class AsrRequest
    {
        public  AsrRequest()
        {
            projectId = 0;
            subServiceType = 1;
            resultTextFormat = 0;
            resType = 0;
            voiceFormat = 1;
            needVad = 1;
            source = 0;
            // Seconds since the Unix epoch in UTC, rounded to a whole number by Convert.ToInt32;
            // expired lies exactly one day (86400 s) later.
            this.timestamp = Convert.ToInt32(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds);
            this.expired = this.timestamp + 24 * 60 * 60;
            timeout = 200;
            Random random = new Random();
            // Random.Next excludes its upper bound, so nonce lies in 1000..99998.
            nonce = random.Next(1000, 99999);
            cutLength = 3200;
            engineModelType = "16k_zh";
            vadSilenceTime = 1120;
        }

        public string voiceId { get; set; }
        /// <summary>
        /// Filled by SignBuilder.createSign with the exact string it signed.
        /// </summary>
        public string strToBeEncoded { get; set; }

        public int cutLength { get; set; }
        public int projectId { get; set; }
        public int subServiceType { get; set; }
        public string engineModelType { get; set; }
        public string hotWordId { get; set; }
        public int resultTextFormat { get; set; }
        public int resType { get; set; }
        public int voiceFormat { get; set; }
        public int needVad { get; set; }
        public int vadSilenceTime { get; set; }
        public int source { get; set; }
        public long timestamp { get; set; }
        public long expired { get; set; }
        public int timeout { get; set; }
        public int nonce { get; set; }
        public int filterDirty { get; set; }
        public int filterModal { get; set; }
        public int filterPunc { get; set; }
        public int convertNumMode { get; set; }
        public int wordInfo { get; set; }
        /// <summary>
        /// Extra query parameters merged into the URL. A key that repeats a standard parameter name
        /// makes the merge throw, and null values are dropped.
        /// </summary>
        public IDictionary<string, object> ExtendsParam { get; set; }
        /// <summary>
        /// 是否结束 1 结束 是的
        /// </summary>
        public int end { get; set; }
        /// <summary>
        /// 文件序号
        /// </summary>
        public int seq { get; set; }

    }
}
