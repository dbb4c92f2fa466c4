/*
 * Runs upload, presigned link, three transcription engines and delete against a StandInServer that
 * has its own data directory. A WAV is made with ffmpeg from raw PCM, uploaded with
 * PutObjectWithHeader and shared as a presigned link, which each engine receives by URL; each
 * result list must hold a line containing "forward". After DeleteObject, the same link must return
 * 404. All service URLs are statics and are set before the first call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using Aliyun.OSS.Samples;
using DazzleUI2.Demo.util;
using MyTask.baidu;
using Xunit;

namespace Tests
{
    /// <summary>
    /// LYZXAliPage's clients in the page's order against the stand-ins (stubs/servers): upload, presigned
    /// link, the three file-transcription engines, delete.
    /// </summary>
    public class TranscriptionTwoTests
    {
        [Fact]
        public void ThreeEngines_RecogniseTheUploadedObject_WhichIsGoneAfterTheDelete()
        {
            string dir = Path.Combine(Path.GetTempPath(), "transcription2-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string wav = Path.Combine(dir, "goforward.wav");
            // The raw file is 16-bit little-endian mono at 16000 Hz. WaitForExit makes sure the
            // WAV exists before it is uploaded.
            Process.Start("ffmpeg", "-loglevel error -f s16le -ar 16000 -ac 1 -i /usr/share/pocketsphinx/test/data/goforward.raw " + wav).WaitForExit();
            using (var server = new StandInServer(Path.Combine(dir, "service")))
            {
                string service = "http://127.0.0.1:" + server.Port;
                PutObjectSample.bucketUrl = service + "/oss";
                PutObjectSample.nlsUrl = service + "/transcriptions";
                PutObjectSample.lfasrUrl = service + "/v2/api";
                AudioFileTranslate.url = service;

                // The returned object id is used both for the link and for the delete.
                string ossid = PutObjectSample.PutObjectWithHeader(wav, null);
                // AbsoluteUri gives the full escaped URL that the engines receive.
                string link = PutObjectSample.PresignedUri(ossid).AbsoluteUri;
                string iflyTask = PutObjectSample.sendFileDorbeMex("通用英文识别模型", link, 3);
                string aliTask = PutObjectSample.sendFile("nls-service-multi-domain", link, "");
                // getResultBaidu takes a VoiceFileInfo, so the task id is wrapped in one.
                VoiceFileInfo baidu = new VoiceFileInfo { Taskid = AudioFileTranslate.createTask("", link, null) };

                // This overload of Assert.Contains passes if any result matches the predicate.
                Assert.Contains(PutObjectSample.getResultDorbeMex(iflyTask), r => r.Onebest.Contains("forward"));
                Assert.Contains(PutObjectSample.getResult(aliTask, 0), r => r.Onebest.Contains("forward"));
                Assert.Contains(PutObjectSample.getResultBaidu(baidu), r => r.Onebest.Contains("forward"));

                DeleteObjectsSample.DeleteObject(ossid);
                // WebClient throws on a non-success status; the response inside the exception
                // carries the code.
                WebException e = Assert.Throws<WebException>(() => new WebClient().DownloadData(link));
                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)e.Response).StatusCode);
            }
        }
    }
}
