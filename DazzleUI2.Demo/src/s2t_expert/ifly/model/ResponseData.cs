/*
 * JSON shape of one streaming dictation frame, mapped by property name. It also includes
 * Result.getText, which flattens a frame's words into the Text record that IFlyDecoder consumes.
 */
using System.Linq;

namespace s2t_expert.ifly.model
{
    /// <summary>
    /// 语音听写（流式）返回的一帧：code 非 0 为错误，data.status 为 2 表示最后一帧。
    /// </summary>
    public class ResponseData
    {
        public int code { get; set; }
        public string message { get; set; }
        public string sid { get; set; }
        public Data data { get; set; }
    }

    public class Data
    {
        public int status { get; set; }
        public Result result { get; set; }
    }

    /// <summary>
    /// sn 为结果序号；pgs 为 "rpl" 时替换 rg 范围内的结果，为 "apd" 时追加。
    /// </summary>
    public class Result
    {
        public int sn { get; set; }
        public string pgs { get; set; }
        public int[] rg { get; set; }
        public Ws[] ws { get; set; }

        /// <summary>
        /// Takes only the first candidate, cw[0], of each word group; for example, groups ["今"] and
        /// ["天"] give "今天". sn, pgs and rg are copied so the decoder can apply replace ranges.
        /// </summary>
        public Text getText()
        {
            Text text = new Text();
            text.sn = sn;
            text.pgs = pgs;
            text.rg = rg;
            text.text = string.Concat(ws.Select(w => w.cw[0].w));
            return text;
        }
    }

    public class Ws
    {
        public Cw[] cw { get; set; }
    }

    public class Cw
    {
        public string w { get; set; }
    }

    public class Text
    {
        public int sn { get; set; }
        public string pgs { get; set; }
        public int[] rg { get; set; }
        public string text { get; set; }
        /// <summary>
        /// Starts false; IFlyDecoder sets it when a later replace result covers this sn.
        /// </summary>
        public bool deleted { get; set; }
    }
}
