using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using com.milefen.msp.cpdb.lfasr.client;
using com.milefen.msp.cpdb.lfasr.model;
using com.milefen.msp.cpdb.lfasr.worker;
using DazzleUI2.Demo.ifly;
using DazzleUI2.Demo.util;
using Xunit;

namespace Tests
{
    /// <summary>
    /// ZXJLPage's long-audio results: LfasrSDKUtil asks the service (stand-in) for a task uploaded by 002.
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
            Process.Start("ffmpeg", "-loglevel error -f s16le -ar 16000 -ac 1 -i /usr/share/pocketsphinx/test/data/goforward.raw " + wav).WaitForExit();
            using (var server = new StandInServer(Path.Combine(dir, "service")))
            {
                LfasrUploadTests.PointAt(server.Port);
                LfasrClientImp.SERV_STORE_PATH_VAL = Path.Combine(dir, "store");
                new UploadThread(new UploadParams("app", "key", "task", new java.io.File(wav)), 10240).run();

                VoiceFileInfo vfi = new VoiceFileInfo { Taskid = "task", appid = "app", secret_key = "key" };
                string data = null;
                Assert.True(SpinWait.SpinUntil(() => (data = LfasrSDKUtil.GetS2TResult(vfi, false)) != "progressing", 30000));
                Assert.Contains("\"onebest\":\"go forward ten meters\"", data);

                vfi.Taskid = "other";
                Assert.StartsWith("fail", LfasrSDKUtil.GetS2TResult(vfi, false));
            }
        }
    }
}
