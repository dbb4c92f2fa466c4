/*
 * Audio player for the edit window, built on NAudio. InitWaveFormat opens the file and starts a
 * 100 ms timer, play seeks to one sentence and sets end, and each timer tick pauses at end,
 * refreshes the time label and slider, and raises TimeChanged. reader and waveOut are shared by
 * every method and stay null until InitWaveFormat runs; only play checks for that. Both are
 * released when the host window closes, so the control must already be inside a window when
 * InitWaveFormat is called.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DazzleUI2.Demo.util;
using NAudio.Wave;

namespace DazzleUI2.Demo.pages
{
    /// <summary>
    /// 播放位置，从音频开头算起。
    /// </summary>
    public class TimeEventArgs : EventArgs
    {
        public TimeSpan TimeSpan { get; private set; }

        public TimeEventArgs(TimeSpan timeSpan)
        {
            TimeSpan = timeSpan;
        }
    }

    /// <summary>
    /// 编辑窗口的播放器：播放整个音频或其中一句，播放时每 100 毫秒用 TimeChanged 报告位置。
    /// </summary>
    public partial class WaveFormatUserControl : UserControl
    {
        /// <summary>快进、快退的步长</summary>
        private static readonly TimeSpan step = TimeSpan.FromSeconds(5);

        private AudioFileReader reader;
        private WaveOutEvent waveOut;
        /// <summary>play(dr) 播放的句末，到达即暂停；整段播放时为 null</summary>
        private TimeSpan? end;
        /// <summary>
        /// DispatcherTimer ticks on the UI thread, so the tick handler can touch controls directly.
        /// It keeps ticking while paused, and timer_Tick returns early in that case.
        /// </summary>
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };

        public event EventHandler<TimeEventArgs> TimeChanged;

        public WaveFormatUserControl()
        {
            InitializeComponent();
            timer.Tick += timer_Tick;
        }

        /// <summary>
        /// 打开 vfi.Path 的音频，窗口关闭时释放。
        /// </summary>
        public void InitWaveFormat(VoiceFileInfo vfi)
        {
            reader = new AudioFileReader(vfi.Path);
            waveOut = new WaveOutEvent();
            waveOut.Init(reader);
            // The slider works in seconds, matching Seek and ShowTime.
            slider.Maximum = reader.TotalTime.TotalSeconds;
            playBtn.IsEnabled = slider.IsEnabled = true;
            ShowTime();
            Window.GetWindow(this).Closed += (s, e) =>
            {
                timer.Stop();
                waveOut.Dispose();
                reader.Dispose();
            };
            timer.Start();
        }

        /// <summary>
        /// 播放一句：从 Bg 到 Ed（毫秒）。
        /// </summary>
        public void play(DataResult dr)
        {
            if (reader == null)
                return;
            // For example, Bg 12000 and Ed 15500 start playback at 00:00:12, and it stops on the
            // first tick at or after 15.5 s, so it can run up to about 100 ms past Ed.
            reader.CurrentTime = TimeSpan.FromMilliseconds(dr.Bg);
            end = TimeSpan.FromMilliseconds(dr.Ed);
            waveOut.Play();
        }

        public void playOrPause()
        {
            // Clearing end turns any sentence playback into open-ended playback, whether this call
            // pauses or resumes.
            end = null;
            if (waveOut.PlaybackState == PlaybackState.Playing)
                waveOut.Pause();
            else
                waveOut.Play();
        }

        public void fast()
        {
            Seek(reader.CurrentTime + step);
        }

        public void fastback()
        {
            Seek(reader.CurrentTime - step);
        }

        private void Seek(TimeSpan ts)
        {
            // Clamps the target to the range 0 to TotalTime; for example, fastback at 00:00:03
            // goes to 0 rather than -2 s.
            reader.CurrentTime = ts < TimeSpan.Zero ? TimeSpan.Zero : ts > reader.TotalTime ? reader.TotalTime : ts;
            ShowTime();
        }

        private void ShowTime()
        {
            timeTb.Text = reader.CurrentTime.ToString(@"hh\:mm\:ss") + " / " + reader.TotalTime.ToString(@"hh\:mm\:ss");
            // Skipped while the user holds the slider, so the timer does not pull the thumb back
            // during a drag; the drop is applied by slider_PreviewMouseLeftButtonUp.
            if (!slider.IsMouseCaptureWithin)
                slider.Value = reader.CurrentTime.TotalSeconds;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            if (waveOut.PlaybackState != PlaybackState.Playing)
                return;
            // Read once so the end check and the reported event use the same position.
            TimeSpan now = reader.CurrentTime;
            // 先暂停再通知，订阅者（重复当前句）可以在事件里重新 play
            if (end.HasValue && now >= end.Value)
            {
                waveOut.Pause();
                end = null;
            }
            ShowTime();
            // Raised even on the tick that paused at end, so subscribers still see the final
            // position.
            TimeChanged?.Invoke(this, new TimeEventArgs(now));
        }

        private void playBtn_Click(object sender, RoutedEventArgs e)
        {
            playOrPause();
        }

        private void slider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The slider value is in seconds; Seek clamps it.
            Seek(TimeSpan.FromSeconds(slider.Value));
        }
    }
}
