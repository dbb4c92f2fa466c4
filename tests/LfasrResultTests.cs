/*
 * Uploads a real recording to a local StandInServer and polls LfasrSDKUtil for its result until it
 * is ready. Separately, a two-segment result is written as SRT by both saving routes, first
 * unregistered and then registered. The tests share static service addresses and a static store
 * path with LfasrUploadTests, hence the common "lfasr" collection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using com.milefen.msp.cpdb.lfasr.client;
using com.milefen.msp.cpdb.lfasr.model;
using com.milefen.msp.cpdb.lfasr.worker;
using DazzleUI2.Demo.ifly;
using DazzleUI2.Demo.util;
using UIShell.WpfShellPlugin;
using Xunit;

namespace Tests
{
    /// <summary>
    /// ZXJLPage's long-audio results: LfasrSDKUtil asks the service (stand-in) for a task uploaded by com.milefen.msp.cpdb.lfasr,
    /// and OperateSaveFile writes them on either route.
    /// </summary>
    [Collection("lfasr")]
    public class LfasrResultTests
    {
        [Fact]
        public void GetS2TResult_ResultOnceDone_FailForUnknownTask()
        {
            string dir = Path.Combine(Path.GetTempPath(), "lfasr-result-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string wav = Path.Combine(dir, "goforward.wav");
            // Converts raw signed 16-bit little-endian, 16 kHz mono samples into a WAV file and
            // waits for ffmpeg to exit. The test therefore needs ffmpeg on the PATH and the raw
            // file at that fixed path.
            Process.Start("ffmpeg", "-loglevel error -f s16le -ar 16000 -ac 1 -i /usr/share/pocketsphinx/test/data/goforward.raw " + wav).WaitForExit();
            using (var server = new StandInServer(Path.Combine(dir, "service")))
            {
                LfasrUploadTests.PointAt(server.Port);
                LfasrClientImp.SERV_STORE_PATH_VAL = Path.Combine(dir, "store");
                // run() is called directly on the test thread rather than started as a thread,
                // with 10240 as the piece size.
                new UploadThread(new UploadParams("app", "key", "task", new java.io.File(wav)), 10240).run();

                VoiceFileInfo vfi = new VoiceFileInfo { Taskid = "task", appid = "app", secret_key = "key" };
                string data = null;
                // Polls until the reply is no longer "progressing", keeping the last reply in
                // data. SpinUntil gives false after 30000 ms, which fails the test instead of
                // hanging it.
                Assert.True(SpinWait.SpinUntil(() => (data = LfasrSDKUtil.GetS2TResult(vfi, false)) != "progressing", 30000));
                Assert.Contains("\"onebest\":\"go forward ten meters\"", data);

                vfi.Taskid = "other";
                // A task id the service never received must give a reply starting with "fail", not
                // "progressing" or a result.
                Assert.StartsWith("fail", LfasrSDKUtil.GetS2TResult(vfi, false));
            }
        }

        [Fact]
        public void SaveResult_TrialKeepsFirstFiveMinutesOnBothRoutes()
        {
            // bg and ed are milliseconds: the first segment lies at 1–3 s and the second at
            // 301–303 s, just past the first 300000 ms kept for unregistered use.
            string data = "[{\"bg\":\"1000\",\"ed\":\"3000\",\"onebest\":\"early\"},{\"bg\":\"301000\",\"ed\":\"303000\",\"onebest\":\"late\"}]";
            VoiceFileInfo vfi = new VoiceFileInfo { Path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".wav"), LfasrType = "LFASR_STANDARD_RECORDED_AUDIO" };
            string srtFile = OperateSaveFile.srtPath(vfi.Path);
            string Saved(Action save)
            {
                save();
                return File.ReadAllText(srtFile);
            }
            // The registration flag is a shared setting, so it is saved here and put back in
            // finally.
            bool registered = DazzleUI2.Demo.Properties.Settings.Default.isRegistered;
            try
            {
                DazzleUI2.Demo.Properties.Settings.Default.isRegistered = false;
                foreach (string text in new[] { Saved(() => OperateSaveFile.saveResult(data, vfi, false)), Saved(() => OperateSaveFile.saveResult20(data, vfi)) })
                {
                    Assert.Contains("early", text);
                    Assert.DoesNotContain("late", text);
                    Assert.EndsWith("-----------未注册版为您试转前5分钟---------\r\n\r\n", text);
                }
                DazzleUI2.Demo.Properties.Settings.Default.isRegistered = true;
                foreach (string text in new[] { Saved(() => OperateSaveFile.saveResult(data, vfi, true)), Saved(() => OperateSaveFile.saveResult20(data, vfi)) })
                {
                    // When registered, the late segment is kept as SRT entry 2, its 301000 ms
                    // start written as 00:05:01,000.
                    Assert.EndsWith("early\r\n\r\n2\r\n00:05:01,000 --> 00:05:03,000\r\nlate\r\n\r\n", text);
                }
            }
            finally
            {
                DazzleUI2.Demo.Properties.Settings.Default.isRegistered = registered;
                File.Delete(srtFile);
                File.Delete(vfi.Path + "-文稿-转写结果.doc");
            }
        }
    }
}
