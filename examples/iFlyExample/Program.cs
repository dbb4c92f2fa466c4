using System;
using System.Threading;
using System.Windows.Forms;
using iFlyDotNet;

namespace iFlyExample
{
    /// <summary>
    /// Recognises the audio file given on the command line (16 kHz 16-bit mono .pcm or .wav) with
    /// iFlyISR.Audio2Txt and prints each result; the text also goes to the file named second.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: iFlyExample.exe <audio.pcm|audio.wav> [out.txt]");
                return;
            }
            // NAudio's WaveIn, which iFlyISR opens, needs a WinForms synchronisation context.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());

            iFlyISR isr = new iFlyISR("appid = 00000000, work_dir = .",
                "sub = iat, domain = iat, language = en_us, sample_rate = 16000, aue = raw, result_type = plain, result_encoding = utf8", 0);
            isr.DataArrived += (s, e) => Console.WriteLine("result: " + e.result);
            isr.RecRunning += (s, e) => Console.WriteLine(e.result);
            isr.RecEpStates += (s, e) => { };
            isr.ISREnd += (s, e) => Console.WriteLine("end");

            isr.Audio2Txt(args[0], args.Length > 1 ? args[1] : null);
        }
    }
}
