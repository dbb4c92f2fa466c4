using System.Collections.Generic;
using System.Text;

namespace DazzleUI2.Demo.tencent.help
{
    class SignHelper
    {
        /// <summary>
        /// "?k=v&amp;k=v" in the order given (callers pass the parameters already sorted); values are
        /// not encoded, since the backend signs this exact text.
        /// </summary>
        public static string createUrl(IDictionary<string, object> sortedParams)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in sortedParams)
            {
                sb.Append(sb.Length == 0 ? "?" : "&").Append(item.Key).Append("=").Append(item.Value);
            }
            return sb.ToString();
        }
    }
}
