/*
 * Runs ffmpeg as a hidden child process to read durations, convert audio and cut segments. Every
 * call reads ffmpeg's stderr to the end before waiting for it to exit. Convert and GetSegment go
 * through the throwing run overload, which adds -y and turns a non-zero exit code into an
 * exception holding ffmpeg's last output line. GetVideoDuration ignores the exit code and parses
 * the Duration line instead. Times are passed as invariant-culture seconds.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using NAudio.Wave;

namespace WpfSplit
{
    /// <summary>
    /// 用 ffmpeg 取时长、转换和截取音频。ffmpeg 用工作目录 bin\ 下的（MainWindow 首次启动时下载解压到那里），没有则用 PATH 中的。
    /// </summary>
    public static class FFmpegUtil
    {
        private static string ffmpeg()
        {
            // GetFullPath resolves bin against the current working directory, not against the
            // executable's folder.
            string path = Path.GetFullPath(Path.Combine("bin", "ffmpeg.exe"));
            return File.Exists(path) ? path : "ffmpeg";
        }

        /// <summary>运行 ffmpeg，返回它的输出（ffmpeg 的信息都写在 stderr）；exitCode 为退出码</summary>
        private static string run(string args, out int exitCode)
        {
            // -hide_banner keeps the version banner out of the captured text.
            ProcessStartInfo psi = new ProcessStartInfo(ffmpeg(), "-hide_banner " + args)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardError = true
            };
            using (Process p = Process.Start(psi))
            {
                // stderr is read to the end before WaitForExit so the child cannot block on a full
                // pipe; stdout is not redirected.
                string output = p.StandardError.ReadToEnd();
                p.WaitForExit();
                exitCode = p.ExitCode;
                return output;
            }
        }

        private static void run(string args)
        {
            int exitCode;
            // -y lets ffmpeg overwrite an existing destination instead of asking for confirmation.
            string output = run("-y " + args, out exitCode);
            if (exitCode != 0)
            {
                throw new Exception(lastLine(output));
            }
        }

        private static string lastLine(string output)
        {
            // Trimming first stops a trailing newline from producing an empty last line, and the
            // second Trim removes a leftover '\r'.
            string[] lines = output.Trim().Split('\n');
            return lines[lines.Length - 1].Trim();
        }

        private static string seconds(TimeSpan ts)
        {
            // Invariant culture keeps '.' as the decimal mark, so 90.5 s prints as 90.5, with at
            // most three decimals, which is millisecond precision.
            return ts.TotalSeconds.ToString("0.###", CultureInfo.InvariantCulture);
        }

        /// <summary>媒体文件的时长；ffmpeg 读不出时长（不支持的文件）时抛出异常，消息为 ffmpeg 的说明</summary>
        public static TimeSpan GetVideoDuration(string path)
        {
            int exitCode;
            string output = run("-i \"" + path + "\"", out exitCode);
            // "Duration: 01:02:03.45" gives 1 h 2 min plus 3.45 s; a line that does not match,
            // such as Duration: N/A, throws.
            Match m = Regex.Match(output, @"Duration: (\d+):(\d+):(\d+(\.\d+)?)");
            if (!m.Success)
            {
                throw new Exception(lastLine(output));
            }
            return new TimeSpan(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), 0)
                + TimeSpan.FromSeconds(double.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture));
        }

        /// <summary>是否为给定采样率、位数、声道数的 PCM WAV 文件；不是 WAV 的文件为 false</summary>
        public static bool IsWaveFormat(string path, int sampleRate, int bits, int channels)
        {
            try
            {
                using (WaveFileReader reader = new WaveFileReader(path))
                {
                    WaveFormat wf = reader.WaveFormat;
                    return wf.Encoding == WaveFormatEncoding.Pcm && wf.SampleRate == sampleRate && wf.BitsPerSample == bits && wf.Channels == channels;
                }
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// 转成给定采样率、声道数的音频，格式由 dst 的扩展名定，.wav 为给定位数的 PCM；copy 为 true 时不重新编码，只换封装
        /// </summary>
        public static void Convert(string src, string dst, int sampleRate, int bits, int channels, bool copy)
        {
            // With bits 16 and a .wav target this gives -ar 16000 -ac 1 -acodec pcm_s16le; for
            // other extensions ffmpeg picks the codec and bits is not used.
            string codec = copy ? "-acodec copy" : string.Format("-ar {0} -ac {1}{2}", sampleRate, channels,
                dst.EndsWith(".wav", StringComparison.OrdinalIgnoreCase) ? " -acodec pcm_s" + bits + "le" : "");
            run(string.Format("-i \"{0}\" -vn {1} \"{2}\"", src, codec, dst));
        }

        /// <summary>截取 start 到 end 的一段；copy 为 true 且源与目标格式（扩展名）相同时不重新编码，否则按目标格式重新编码</summary>
        public static void GetSegment(string src, string dst, TimeSpan start, TimeSpan end, bool copy)
        {
            // Stream copy cannot change the container's codec, so differing extensions force a
            // re-encode.
            if (!string.Equals(Path.GetExtension(src), Path.GetExtension(dst), StringComparison.OrdinalIgnoreCase))
            {
                copy = false;
            }
            // -t takes the length, not the end time: start 60 s and end 90.5 s give -ss 60 -t
            // 30.5.
            run(string.Format("-i \"{0}\" -ss {1} -t {2} -vn{3} \"{4}\"", src, seconds(start), seconds(end - start), copy ? " -acodec copy" : "", dst));
        }
    }
}
