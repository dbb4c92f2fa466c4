/*
 * Data shapes that Json.NET fills from JSON. SignTencent is one entry of the backend's signature
 * list, and SpeechRecognitionResponse, with its nested result and word lists, is the reply to one
 * posted audio chunk.
 */
using System.Collections.Generic;

namespace DazzleUI2.Demo.tencent.model
{
    /// <summary>
    /// 外部系统返回
    /// </summary>
    class SignTencent
    {
        public string url { get; set; }
        /// <summary>
        /// Used as the dictionary key in HttpUtilTencent, so each entry in one reply needs a
        /// distinct seq.
        /// </summary>
        public int seq { get; set; }
        public int end { get; set; }
        public long timestamp { get; set; }
        /// <summary>
        /// Sent unchanged as the Authorization header of the audio POST.
        /// </summary>
        public string sign { get; set; }
    }
    /// <summary>
    /// 请求腾讯语音记录返回值
    /// </summary>
    class SpeechRecognitionResponse
    {
        public int code { get; set; }
        public string voice_id { get; set; }
        public string message { get; set; }
        public int seq { get; set; }
        public int result_number { get; set; }
        public List<SpeechRecognitionResponseResult> result_list { get; set; }
        public int final { get; set; }
    }
    class SpeechRecognitionResponseResult
    {
   
        public int slice_type { get; set; }
        public int index { get; set; }
        public int start_time { get; set; }
        public int end_time { get; set; }
        public string voice_text_str { get; set; }
        public int word_size { get; set; }
        public List<Word> word_list { get; set; }

    }

    public class Word
    {
        public string word { get; set; }
        public int start_time { get; set; }
        public int end_time { get; set; }
        public int stable_flag { get; set; }

    }

     



}
