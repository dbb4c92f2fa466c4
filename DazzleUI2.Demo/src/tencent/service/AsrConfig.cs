/*
 * Holds credentials and fixed service endpoints; constructor arguments override the defaults only
 * when they are usable.
 */
namespace DazzleUI2.Demo.tencent.service
{
    class AsrConfig
    {
        public string secretId { get; set; }
        public string secretKey { get; set; }
        public long appId { get; set; }
        public string token { get; set; }
        public string WsUrl { get; set; }
        public long AppId { get; set; }
        public string httpUrl { get; set; }
        /// <summary>
        /// appid counts only if positive, otherwise AppId stays 0. A null, empty or whitespace
        /// secretId or secretKey keeps the default text. The appId property is not set here; the
        /// URL builder reads AppId.
        /// </summary>
        public AsrConfig(int appid, string secretId, string secretKey)
        {
            AppId = 0;
            this.secretId = "YOUR_SECRET_ID";
            this.secretKey = "YOUR_SECRET_KEY";
            if (appid > 0)
            {
                AppId = appid;
            }
            if (!string.IsNullOrWhiteSpace(secretId))
            {
                this.secretId = secretId;
            }
            if (!string.IsNullOrWhiteSpace(secretKey))
            {
                this.secretKey = secretKey;
            }
            WsUrl = "wss://asr.cloud.tencent.com/asr/v2/";
            httpUrl = "http://asr.cloud.tencent.com/asr/v1/";
        }
    }
}
