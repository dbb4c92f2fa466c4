using System.IO;

namespace DazzleUI2.Demo.util
{
    public static class JsonFileHelper
    {
        /// <summary>
        /// The file's text, or "" when there is no such file, so that callers fall back to their defaults.
        /// </summary>
        public static string Read(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        /// <summary>
        /// Replaces the file's content.
        /// </summary>
        public static void Write(string path, string json)
        {
            File.WriteAllText(path, json);
        }
    }
}
