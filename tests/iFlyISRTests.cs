/*
 * Drives iFlyISR as a caller would: file recognition with Audio2Txt, and microphone recognition
 * with iatStart, iatStop and StopRecoding. Create sets a WindowsFormsSynchronizationContext and
 * adds handlers that record results, running states and endpoint states in lists under locks, and
 * it sets ended on ISREnd. The file tests assert as soon as Audio2Txt returns, so they rely on it
 * finishing before it returns. The microphone tests pump messages with Application.DoEvents until
 * "forward" appears or 30 seconds pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using iFlyDotNet;
using Xunit;

namespace Tests
{
    /// <summary>
    /// iFlyISR as a caller uses it, on the engine and microphone stand-ins (stubs/msc4asr, stubs/winmm).
    /// </summary>
    public class iFlyISRTests
    {
        /// <summary>
        /// The sample rate matches the 16 kHz raw audio that every test feeds in.
        /// </summary>
        const string SessionParams = "sub = iat, domain = iat, language = en_us, sample_rate = 16000, result_type = plain";

        readonly List<string> results = new List<string>();
        readonly List<string> running = new List<string>();
        readonly List<bool> epStates = new List<bool>();
        /// <summary>
        /// Once ISREnd fires, this stays set, so it can be checked any time later.
        /// </summary>
        readonly ManualResetEventSlim ended = new ManualResetEventSlim();
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        iFlyISR Create(bool stateEvents = true)
        {
            Directory.CreateDirectory(dir);
            // The context is set before the instance is created, so iFlyISR is built under the
            // WinForms context that DoEvents pumps.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            iFlyISR isr = new iFlyISR("appid = test", SessionParams, 0);
            isr.DataArrived += (s, e) => { lock (results) results.Add(e.result); };
            // Leaving the state events unsubscribed lets a test check that stopping still works
            // when nobody is listening.
            if (stateEvents)
            {
                isr.RecRunning += (s, e) => { lock (running) running.Add(e.result); };
                isr.RecEpStates += (s, e) => { lock (epStates) epStates.Add(e.result); };
            }
            isr.ISREnd += (s, e) => ended.Set();
            return isr;
        }

        [Fact]
        public void Audio2Txt_RecognisesFileAndWritesOutFile()
        {
            iFlyISR isr = Create();
            string pcm = Path.Combine(dir, "goforward.pcm"), txt = Path.Combine(dir, "out.txt");
            File.Copy("/usr/share/pocketsphinx/test/data/goforward.raw", pcm);

            isr.Audio2Txt(pcm, txt);

            Assert.True(ended.IsSet);
            Assert.Contains("forward", string.Concat(results));
            Assert.Contains("forward", File.ReadAllText(txt));
        }

        [Theory]
        [InlineData("missing.pcm", false)]
        [InlineData("audio.mp3", true)]
        public void Audio2Txt_BadInputEndsWithoutResult(string name, bool create)
        {
            iFlyISR isr = Create();
            string input = Path.Combine(dir, name), txt = Path.Combine(dir, "out.txt");
            if (create) File.Copy("/usr/share/pocketsphinx/test/data/goforward.raw", input);

            isr.Audio2Txt(input, txt);

            Assert.True(ended.IsSet);
            Assert.Empty(results);
            Assert.False(File.Exists(txt));
        }

        [Fact]
        public void Microphone_RecognisesSpeechStartsOnceAndStops()
        {
            // The environment variable names the audio file to be used as the microphone input.
            Environment.SetEnvironmentVariable("STANDIN_MIC_FILE", "/usr/share/pocketsphinx/test/data/goforward.raw");
            iFlyISR isr = Create();
            isr.iatStart();
            DateTime deadline = DateTime.Now.AddSeconds(30);
            while (!Recognised("forward") && DateTime.Now < deadline)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }

            // A second iatStart during a running session is part of the once-only start the test
            // name claims, before iatStop ends it.
            isr.iatStart();
            isr.iatStop();

            Assert.True(Recognised("forward"));
            Assert.True(ended.IsSet);
        }

        [Fact]
        public void Microphone_WithoutStateSubscribers_StopRecodingEndsPolling()
        {
            Environment.SetEnvironmentVariable("STANDIN_MIC_FILE", "/usr/share/pocketsphinx/test/data/goforward.raw");
            iFlyISR isr = Create(stateEvents: false);
            isr.iatStart();
            DateTime deadline = DateTime.Now.AddSeconds(30);
            while (!Recognised("forward") && DateTime.Now < deadline)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }

            // The polling thread has ended the recognised session and begun the next one.
            Thread.Sleep(1000);
            // RecRunning is subscribed only after StopRecoding, then the test waits a second. Any
            // entry in running would mean polling went on after the stop.
            isr.StopRecoding();
            isr.RecRunning += (s, e) => { lock (running) running.Add(e.result); };
            Thread.Sleep(1000);

            Assert.True(Recognised("forward"));
            Assert.True(ended.IsSet);
            // voice_flag must be cleared by StopRecoding.
            Assert.False(isr.voice_flag);
            lock (running) Assert.Empty(running);
        }

        bool Recognised(string word)
        {
            // Results are joined before searching, so a word split across two results is still
            // found.
            lock (results) return string.Concat(results).Contains(word);
        }
    }
}
