using System;
using System.Runtime.InteropServices;
using System.Text;

namespace iFlyDotNet
{
    /// <summary>
    /// 语音合成
    /// </summary>
    public class iFlyTTS
    {
        /// <summary>
        /// The engine's null-terminated string as text, in the encoding the results are written in.
        /// </summary>
        public static string Ptr2Str(IntPtr p)
        {
            if (p == IntPtr.Zero)
                return null;
            int len = 0;
            while (Marshal.ReadByte(p, len) != 0)
                len++;
            byte[] bytes = new byte[len];
            Marshal.Copy(p, bytes, 0, len);
            return Encoding.Default.GetString(bytes);
        }
    }
}
