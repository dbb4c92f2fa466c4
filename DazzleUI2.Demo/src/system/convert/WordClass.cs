/*
 * RTF helpers shared with PdfUtil. RtfHead opens a document, RtfEscape makes text usable inside
 * it, and InsertMerge joins files written in that shape into one document with page breaks between
 * them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace system.convert
{
    /// <summary>
    /// .doc 结果写成 RTF（Word 直接打开），这里合并这些文件
    /// </summary>
    public class WordClass
    {
        internal const string RtfHead = "{\\rtf1\\ansi\\ansicpg936\\deff0{\\fonttbl{\\f0\\fnil\\fcharset134 SimSun;}}\\f0\\fs24\n";

        internal static string RtfEscape(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                if (c == '\\' || c == '{' || c == '}') sb.Append('\\').Append(c);
                else if (c > 127) sb.Append("\\u").Append((short)c).Append('?');
                else sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 以 template 为开头（null 则不用），各文件之间分页，存为 toPath
        /// </summary>
        public void InsertMerge(string template, List<string> paths, string toPath)
        {
            // Each file's body is the text after its first newline up to its last }. This expects
            // every file to start with a one-line header like RtfHead, whose only newline is at
            // its end.
            IEnumerable<string> files = template == null ? paths : new[] { template }.Concat(paths);
            //去掉每个文件的首行（文件头）和末尾的 }
            IEnumerable<string> bodies = files.Select(f => File.ReadAllText(f)).Select(t => t.Substring(t.IndexOf('\n') + 1, t.LastIndexOf('}') - t.IndexOf('\n') - 1));
            // The single shared header and the closing brace wrap the joined bodies exactly once.
            File.WriteAllText(toPath, RtfHead + string.Join("\\page\n", bodies) + "}");
        }
    }
}
