using System.Collections.Generic;
using DazzleUI2.Demo.util;

namespace DazzleUI2.Demo.Model
{
    /// <summary>
    /// What a page remembers between runs (its JSON file in the program folder): the chosen
    /// options, the text and the file list.
    /// </summary>
    public class RememberModel
    {
        public int index { get; set; }
        public int index2 { get; set; }
        public string content { get; set; }
        public List<VoiceFileInfo> li { get; set; }
    }
}
