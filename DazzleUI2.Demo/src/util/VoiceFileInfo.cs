using System;
using DazzleUI2.Demo.Model;

namespace DazzleUI2.Demo.util
{
    /// <summary>
    /// One audio, image or PDF file in a page's list and in the history: the data grids bind to
    /// these properties and the lists are saved as JSON.
    /// </summary>
    public class VoiceFileInfo
    {
        public string Path { get; set; }
        public string Name { get; set; }
        public TimeSpan Len { get; set; }
        public string Status { get; set; }
        public string tempPath { get; set; }
        public TimeSpan tempLen { get; set; }
        /// <summary>The service's task ids, joined by ';' when the file was sent in parts.</summary>
        public string Taskid { get; set; }
        /// <summary>The uploaded object names, joined by ';'.</summary>
        public string ossid { get; set; }
        public string type { get; set; }
        public string operateTime { get; set; }
        /// <summary>The history.log line this entry was read from.</summary>
        public string lineData { get; set; }
        public string appid { get; set; }
        public string secret_key { get; set; }
        public string LfasrType { get; set; }
        public S2TParam s2TParam { get; set; }
    }
}
