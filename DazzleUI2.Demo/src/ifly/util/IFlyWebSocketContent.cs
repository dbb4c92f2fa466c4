using System;
using System.Linq;
using DazzleUI2.Demo.Model;
using Newtonsoft.Json.Linq;

namespace DazzleUI2.Demo.ifly.util
{
    public static class IFlyWebSocketContent
    {
        /// <summary>
        /// 实时转写的一条消息 {action, code, data, desc, sid}：action 为 result 时 data 是 {"cn":{"st":{...}}}
        /// 的 JSON 文本，result 取 rt[].ws[].cw[0].w 连起来的文字；started、error 等消息抛出其 desc。
        /// </summary>
        public static Cn getContent(string wsMessage)
        {
            JObject msg = JObject.Parse(wsMessage);
            if (!"result".Equals((string)msg["action"]))
            {
                throw new Exception(msg["action"] + ": " + msg["desc"]);
            }
            JToken st = JObject.Parse((string)msg["data"])["cn"]["st"];
            Cn cn = new Cn();
            cn.st = st.ToObject<St>();
            cn.result = string.Concat(st["rt"].SelectMany(rt => rt["ws"]).Select(ws => (string)ws["cw"][0]["w"]));
            return cn;
        }
    }
}
