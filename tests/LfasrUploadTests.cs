/*
 * Runs the upload pipeline (UploadThread, or SliceWorker fed by ChannelFileReader) against local
 * HTTP services and checks what reaches them. It checks the merged bytes, the resending of refused
 * or garbled slice and merge replies, draining more slices than queue places, and skipping slices
 * marked sent on resume. Each test instance gets its own temp folder, set as the static resume
 * store and deleted in Dispose.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using com.milefen.msp.cpdb.lfasr.client;
using com.milefen.msp.cpdb.lfasr.file;
using com.milefen.msp.cpdb.lfasr.model;
using com.milefen.msp.cpdb.lfasr.worker;
using Xunit;

namespace Tests
{
    // One collection: the service addresses and the resume folder are static.
    [Collection("lfasr")]
    public class LfasrUploadTests : IDisposable
    {
        /// <summary>
        /// The success reply of the fake services, with ok and err_no both 0.
        /// </summary>
        const string Ok = "{\"ok\":0,\"err_no\":0,\"failed\":\"\",\"data\":\"\"}";
        /// <summary>
        /// xUnit makes a new instance for every test, so each test gets a fresh GUID-named folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "lfasr-test-" + Guid.NewGuid().ToString("N"));

        public LfasrUploadTests()
        {
            Directory.CreateDirectory(dir);
            LfasrClientImp.SERV_STORE_PATH_VAL = Path.Combine(dir, "store");
        }

        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public void UploadJob_AgainstStandIn_MergesInputOnceAndDropsResumeFile()
        {
            using (var server = new StandInServer(Path.Combine(dir, "service")))
            {
                PointAt(server.Port);
                // 25000 bytes in 1000-byte pieces gives 25 slices.
                string input = MakeFile(25000);
                Upload(new UploadParams("app", "key", "task1", new java.io.File(input)), 1000);

                Assert.Equal(File.ReadAllBytes(input), File.ReadAllBytes(Path.Combine(dir, "service/lfasr/task1")));
                // The merge may be logged after the upload returns, so the test waits up to 5 s
                // before requiring exactly one.
                SpinWait.SpinUntil(() => server.Lines.Any(l => l.StartsWith("merge task1")), 5000);
                Assert.Single(server.Lines, l => l.StartsWith("merge task1"));
                // The resume file is gone once the upload has completed.
                Assert.False(File.Exists(Path.Combine(LfasrClientImp.SERV_STORE_PATH_VAL, "task1.dat")));
            }
        }

        [Theory]
        [InlineData("<html>busy</html>")]
        [InlineData("{\"ok\":\"-1\", \"err_no\":\"26500\", \"failed\":\"busy\", \"data\":\"\"}")]
        public void BadReplyToSliceOrMerge_IsSentAgain_AndUploadCompletes(string bad)
        {
            // Slice 0000000001 and the merge each get the bad reply the first time only, and every
            // other request gets Ok.
            using (var service = new FakeService((request, seen) => (request == "upload 0000000001" || request == "merge") && seen == 0 ? bad : Ok))
            {
                Upload(new UploadParams("app", "key", "task2", new java.io.File(MakeFile(5000))), 1000);

                // Five slices, 0000000000 to 0000000004, from 5000 bytes. Only slice 0000000001
                // and the merge appear twice. Ordinal sorting puts "merge" ahead of "upload".
                Assert.Equal(new[] { "merge", "merge", "upload 0000000000", "upload 0000000001", "upload 0000000001", "upload 0000000002", "upload 0000000003", "upload 0000000004" },
                    service.Requests.OrderBy(r => r, StringComparer.Ordinal));
                Assert.False(File.Exists(Path.Combine(LfasrClientImp.SERV_STORE_PATH_VAL, "task2.dat")));
            }
        }

        [Fact]
        public void MoreSlicesThanQueuePlaces_EachRefusedOnce_UploadCompletes()
        {
            using (var service = new FakeService((request, seen) => request != "merge" && seen == 0 ? "{\"ok\":\"-1\"}" : Ok))
            {
                Upload(new UploadParams("app", "key", "task4", new java.io.File(MakeFile(12000))), 10);

                // 12000 bytes in 10-byte pieces gives 1200 slices, each refused once and then
                // accepted, plus one merge: 2401 requests.
                Assert.Equal(2 * 1200 + 1, service.Requests.Count);
            }
        }

        [Fact]
        public void Resume_SlicesInResumeSetAreNotSentAgain()
        {
            using (var service = new FakeService((request, seen) => Ok))
            {
                var p = new UploadParams("app", "key", "task3", new java.io.File(MakeFile(5000)));
                var sent = new java.util.HashMap();
                // Slices 0000000000 and 0000000002 are marked sent, so only 1, 3 and 4 of the five
                // should go out.
                sent.put("0000000000", java.lang.Boolean.valueOf(true));
                sent.put("0000000002", java.lang.Boolean.valueOf(true));
                // As UploadThread does, with the resume set.
                var reader = new ChannelFileReader(p.getFile(), 1000);
                var worker = new SliceWorker(p, 1000, true, sent);
                worker.sliceFile(reader);
                reader.close();
                Assert.True(SpinWait.SpinUntil(() => worker.getEventHandler().isSendAll(), 30000));
                // Read before setFileEnd, since the other tests show the resume file is deleted
                // once the upload completes.
                string resume = Path.Combine(LfasrClientImp.SERV_STORE_PATH_VAL, "task3.dat");
                Assert.Equal(new[] { "0000000001", "0000000003", "0000000004" }, File.ReadAllLines(resume).OrderBy(l => l));
                worker.setFileEnd();
                worker.getEventHandler().@await();
                worker.getEventHandler().shutdownNow();

                Assert.Equal(new[] { "merge", "upload 0000000001", "upload 0000000003", "upload 0000000004" },
                    service.Requests.OrderBy(r => r, StringComparer.Ordinal));
            }
        }

        string MakeFile(int length)
        {
            var bytes = new byte[length];
            // The size seeds Random, so a given length always gives the same bytes; each call
            // overwrites the same audio.wav.
            new Random(length).NextBytes(bytes);
            string path = Path.Combine(dir, "audio.wav");
            File.WriteAllBytes(path, bytes);
            return path;
        }

        static void Upload(UploadParams p, int pieceSize)
        {
            // The upload runs on a pool thread so that a hung upload fails the test after 60 s
            // instead of blocking it.
            Task upload = Task.Run(() => new UploadThread(p, pieceSize).run());
            Assert.True(upload.Wait(TimeSpan.FromSeconds(60)), "upload did not finish");
        }

        internal static void PointAt(int port)
        {
            string service = "http://127.0.0.1:" + port + "/lfasr/";
            LfasrClientImp.SERV_UPLOAD_URL_VAL = service + "upload";
            LfasrClientImp.SERV_MERGE_URL_VAL = service + "merge";
            LfasrClientImp.SERV_PROGRESS_URL_VAL = service + "getProgress";
            LfasrClientImp.SERV_RESULT_URL_VAL = service + "getResult";
        }

        /// <summary>A service on 127.0.0.1 that records "upload &lt;slice id&gt;" and "merge" requests and answers with answer(request, times seen before).</summary>
        sealed class FakeService : IDisposable
        {
            readonly HttpListener listener = new HttpListener();
            readonly Func<string, int, string> answer;
            public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();

            public FakeService(Func<string, int, string> answer)
            {
                this.answer = answer;
                // FreePort is called on StandInServer.
                int port = StandInServer.FreePort();
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                PointAt(port);
                // A background thread, so an unclosed listener does not keep the test process
                // alive.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            void Serve()
            {
                while (true)
                {
                    HttpListenerContext context;
                    // After Dispose closes the listener, GetContext throws and the loop ends.
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    // ISO-8859-1 maps every byte to one char, so the binary slice data in the
                    // multipart body can still be searched as text.
                    string body = new StreamReader(context.Request.InputStream, Encoding.GetEncoding("iso-8859-1")).ReadToEnd();
                    // The regex takes the slice_id part's value: the name line, any header lines,
                    // a blank line, then the value up to CRLF. Any path not ending in /upload is
                    // counted as a merge.
                    string request = context.Request.Url.AbsolutePath.EndsWith("/upload")
                        ? "upload " + Regex.Match(body, "name=\"?slice_id\"?\r\n(?:.+\r\n)*\r\n(.*?)\r\n").Groups[1].Value
                        : "merge";
                    string reply;
                    // The lock makes counting and enqueuing one step, so two concurrent requests
                    // for the same slice get different seen counts.
                    lock (Requests)
                    {
                        reply = answer(request, Requests.Count(r => r == request));
                        Requests.Enqueue(request);
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(reply);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    // Closing the response sends the reply to the client.
                    context.Response.Close();
                }
            }

            public void Dispose() => listener.Close();
        }
    }
}
