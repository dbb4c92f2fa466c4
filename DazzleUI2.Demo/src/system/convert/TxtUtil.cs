/*
 * Concatenates text files, in list order, into one file, with nothing inserted between them.
 */
using System.Collections.Generic;
using System.IO;

namespace system.convert
{
    public static class TxtUtil
    {
        /// <summary>
        /// 按顺序把文本文件接成一个
        /// </summary>
        public static void merget(List<string> paths, string toPath)
        {
            // Creates or truncates the target first so the appends start from empty; an empty list
            // therefore leaves an empty file.
            File.WriteAllText(toPath, "");
            foreach (string path in paths)
            {
                File.AppendAllText(toPath, File.ReadAllText(path));
            }
        }
    }
}
