using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using s2t_expert.business;
using s2t_expert.model;
using sing_broadcast;
using sing_broadcast.Util;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using WebSocket4Net;
using DazzleUI2.Demo.ViewModel;
using DazzleUI2.Demo.window;
using DazzleUI2.Demo.util;
using NAudio.Wave;
using s2t_expert.ifly.model;
using DazzleUI2.Demo.tencent;
using DazzleUI2.Demo.tencent.service;
using DazzleUI2.Demo.tencent.model;
using DazzleUI2.Demo.config;
using WpfSplit;
using System.Collections.ObjectModel;
using DazzleUI2.Demo.Model;
using DazzleUI2.Demo.log;
using Util;

namespace DazzleUI2.Demo.pages
{
    public partial class LYZXPage : Page
    {
        /// <summary>
        /// Native recogniser for one WAV segment, bound to the DLL export named in EntryPoint.
        /// doSpeech2TextPart passes the current login and session strings plus a segment path, and
        /// reads the returned pointer as an ANSI string.
        /// </summary>
        [DllImport("Win32Project2.dll", EntryPoint = "speech_to_text", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr text_to_speech(string login_params, string session_begin_params, string filePath);

        [DllImport("Win32Project2.dll", EntryPoint = "test1", CharSet= CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int test1(int a,int b,int c);


        /// <summary>
        /// Files of the current batch. The same instance is bound to dataGrid, walked in order by
        /// forSpeech2Text (sys engine) and by _curIndex (playback engines), and serialized into
        /// lyzx.json on close.
        /// </summary>
        private ObservableCollection<VoiceFileInfo> _li = new ObservableCollection<VoiceFileInfo>();
        private string login_params = "appid = YOUR_APPID, work_dir = .";
        /// <summary>
        /// Replaced as a whole by the language radio buttons and languageCBox. start and
        /// sendFirstFrame detect Cantonese and English by exact string equality, so every copy of
        /// these literals must stay identical.
        /// </summary>
        private string session_begin_params = "sub = iat, domain = iat, language = zh_cn, accent = mandarin, sample_rate = 16000, result_type = plain, result_encoding = gb2312";

        /// <summary>
        /// Chooses the branch forSpeech2TextOne takes: Timer cuts fixed segments, Stream posts HTTP
        /// chunks, Intelligence opens WebSocket sessions.
        /// </summary>
        private SplitType splitType = SplitType.Timer;

        /// <summary>
        /// Segment length in seconds for Timer splitting, parsed from the combo box text; for
        /// example "10秒" gives 10.
        /// </summary>
        private int splitSecond = 5;
        /// <summary>
        /// Model name sent with each HTTP stream request. splitTypeCBox also reads it to refuse
        /// Intelligence while it is "16k_ca".
        /// </summary>
        private string engineModelType_ = "16k_zh";


        /// <summary>
        /// Start of the current playback, set in MediaPlayer_MediaOpened; text() measures every Bg
        /// and Ed in milliseconds from this moment.
        /// </summary>
        DateTime curTime = System.DateTime.Now;

        /// <summary>
        /// Connection of the current streaming session. Intelligence mode replaces it for each
        /// session, and OnMainWindowClosed closes whichever one is current.
        /// </summary>
        private WebSocket websocket;
        /// <summary>
        /// Created with a count of 1 for each streamed file. The worker thread blocks on Wait until
        /// a Closed or Error handler calls Signal.
        /// </summary>
        private CountdownEvent countdownEvent;
        /// <summary>
        /// Credentials card for Intelligence mode. When it is null, sendFirstFrame and getAuthUrl
        /// keep their ConfigMy defaults.
        /// </summary>
        private RechargeCard _rechargeCard;

        public LYZXPage()
        {
            InitializeComponent();
            statusProgressbar.Visibility = Visibility.Collapsed;
            msgTextBlock.Text = "";
            // Saves the page state when the main window announces it is closing.
            Messenger.Default.Register<int>(1, OnMainWindowClosed, "MainWindowClosed");
            // Runs after InitializeComponent because it checks radio buttons and fills dataGrid
            // and richTextBox.
            Remember();
        }
        private void OnMainWindowClosed(int obj)
        {
            // Sets _ForceStop so that running send loops and file loops exit at their next check,
            // then writes the shown text, the engine and the file list to lyzx.json next to the
            // executable. Any exception skips the save.
            try
            {
                _ForceStop = true;
                if (websocket != null)
                {
                    websocket.Close();
                }
                TextRange tr = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                String content = tr.Text;
                RememberModel RememberModel = new RememberModel()
                {
                    content = content
                };
                // Index mapping sys=0, ifly=1, sogou=2; Remember's switch reads the same numbers
                // back.
                int index = 0;
                if (engineType == EngineType.ifly)
                {
                    index = 1;
                }
                else if (engineType == EngineType.sogou)
                {
                    index = 2;
                }
                RememberModel.index = index;
                // The collection is copied into a plain List before it goes into RememberModel for
                // serialization.
                List<VoiceFileInfo> list = new List<VoiceFileInfo>();
                list.AddRange(_li);
                RememberModel.li = list;
                string json = JsonConvert.SerializeObject(RememberModel);
                JsonFileHelper.Write(AppDomain.CurrentDomain.BaseDirectory + "lyzx.json", json);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Set when a WebSocket session opens. Websocket_Closed passes the time elapsed since then
        /// to FillRechargeCardTime.
        /// </summary>
        private DateTime Websocket_Opened_Time = System.DateTime.Now;
        private void chooseFilesBtn_Click(object sender, RoutedEventArgs e)
        {
            // Replaces the batch with the chosen files. A null result from chooseFile (nothing
            // chosen) returns early and leaves the batch as it was.
            try
            {
                String[] filePaths = CommonTools.chooseFile();
                if (filePaths == null)
                {
                    return;
                }
                _li.Clear();
                // The trial limits apply only to the sys engine: an unregistered copy may pick one
                // file at a time and run at most seven times.
                if (engineType == EngineType.sys)
                {
                    if (!Demo.Properties.Settings.Default.isRegistered)
                    {
                        if (filePaths.Count() > 1)
                        {
                            _li.Clear();
                            MessageBox.Show("未注册版一次只能选择一个文件");
                            return;
                        }
                    }
                    if (!Demo.Properties.Settings.Default.isRegistered)
                    {
                        // s2tNum counts finished runs. Values 0 to 6 still allow a run, so the
                        // seventh run is the last; at s2tNum 7 the list is cleared and
                        // registration is offered.
                        if (Demo.Properties.Settings.Default.s2tNum > 6)
                        {
                            _li.Clear();
                            if (MessageBox.Show("未注册版最多只能试用7次", "请先注册", MessageBoxButton.OKCancel).Equals(MessageBoxResult.OK))
                            {
                                ((MainWindow)Window.GetWindow(this)).Register();
                            }
                            return;
                        }
                    }
                }
                foreach (var path1 in filePaths)
                {
                    VoiceFileInfo fi = new VoiceFileInfo();
                    fi.Path = path1;
                    fi.Status = "新添加";
                    // The duration is read with FFmpeg; an unreadable file throws into the catch
                    // below.
                    fi.Len = FFmpegUtil.GetVideoDuration(path1);
                    // Stops at the first file longer than two hours. Files added before it stay in
                    // _li, but dataGrid is not rebound here.
                    if (fi.Len.CompareTo(TimeSpan.FromHours(2)) > 0)
                    {
                        MessageBox.Show("单个文件不得大于2小时");
                        return;
                    }
                    // The name is the text after the last backslash; for "C:\a\b.mp3" it is
                    // "b.mp3".
                    fi.Name = fi.Path.Substring(fi.Path.LastIndexOf("\\") + 1);
                    // The temp fields start equal to the original. ResamplerOne may later point
                    // tempPath at a converted copy under temp.
                    fi.tempPath = fi.Path;
                    fi.tempLen = fi.Len;
                    _li.Add(fi);
                }
                dataGrid.ItemsSource = _li;
            }
            catch (Exception ex)
            {
                // Any failure, such as a duration that cannot be read, is reported, and a help
                // page under App.getMyWebsite() is opened; a failure to open that page is ignored.
                MessageBox.Show(String.Format("Not a supported input file ({0})", ex.Message));
                try
                {
                    System.Diagnostics.Process.Start(App.getMyWebsite() + "/notsupport.html");
                }
                catch (System.Exception ei)
                {
                }
            }
        }

        /// <summary>
        /// Stop request read by the worker loops on other threads. stop, OnMainWindowClosed and the
        /// five-minute trial cut-off in SendAudioData4Part set it; start, start2 and doS2TWebSocket
        /// clear it.
        /// </summary>
        private bool _ForceStop = false;

        private void startBtn_Click(object sender, RoutedEventArgs e)
        {
            // The button's label is the state: "转写" means idle, so a click starts; any other label
            // stops.
            if ("转写".Equals(StartStopTextBlock.Text))
            {
                start();
            }
            else
            {
                stop();
            }
        }

        private void stop()
        {
            // The playback engines are stopped through their player and timer instead of the flag.
            if (engineType != EngineType.sys)
            {
                stop2();
                return;
            }
            // Only raises the flag and resets the button. The worker ends once its current
            // segment, chunk or file returns to a check of _ForceStop, and start's final
            // dispatcher block resets the button again.
            _ForceStop = true;
            chooseFilesBtn.IsEnabled = true;
            StartStopImage.Source = new BitmapImage(new Uri("pack://application:,,,/Skin/start.png"));
            StartStopTextBlock.Text = "转写";
        }

        private void stop2()
        {
            // Stops playback and the polling timer. MediaEnded is not raised for a manual stop, so
            // the next file does not start.
            if (mediaPlayer != null)
            {
                mediaPlayer.Stop();
            }
            if (mDataTimer != null)
            {
                mDataTimer.Stop();
            }
            chooseFilesBtn.IsEnabled = true;
            StartStopImage.Source = new BitmapImage(new Uri("pack://application:,,,/Skin/start.png"));
            StartStopTextBlock.Text = "转写";
            // The ifly engine runs as a separate iFlyVoice process, which is closed when the run
            // stops.
            if (EngineType.ifly == engineType)
            {
                AppTool.CloseApp("iFlyVoice");
            }
        }

        private void start()
        {
            // Entry point for the sys engine; the input-method engines go through start2.
            if (engineType != EngineType.sys)
            {
                start2();
                return;
            }
            // Cantonese is detected by exact comparison with the Cantonese session string, and it
            // cannot be combined with Intelligence splitting.
            if (session_begin_params.Equals("sub = iat, domain = iat, language = zh_cn, accent = cantonese, sample_rate = 16000, result_type = plain, result_encoding = gb2312"))
            {
                if (splitType == SplitType.Intelligence)
                {
                    MessageBox.Show("粤语暂不支持智能断句");
                    return;
                }
            }
            _ForceStop = false;
            if (_li.Count < 1)
            {
                MessageBox.Show("请选择转写的文件");
                return;
            }
            // Unregistered copies cannot use Stream. Registered copies are checked online on every
            // start.
            if (!Properties.Settings.Default.isRegistered)
            {
                if (splitType == SplitType.Stream)
                {
                    MessageBox.Show("流式转写不可用，请选择时长断句，原因未注册");
                    return;
                }
            }
            else
            {
                // The verification reply is searched as plain text: it must contain "success", it
                // must not contain "S2T在线" after its first character, and it must contain "基础版" or
                // "高级版".
                string v = Util.OperateHttpWeb.Verification(Properties.Settings.Default.RegisterCode);
                if (v.IndexOf("success") == -1)
                {
                    MessageBox.Show("您已经退出登录，请重新注册");
                    return;
                }
                if (v.IndexOf("S2T在线") > 0)
                {
                    MessageBox.Show("在线版只能使用在线转写功能");
                    return;
                }
                if (v.IndexOf("基础版") == -1 && v.IndexOf("高级版") == -1)
                {
                    MessageBox.Show("该功能需要开通会员");
                    OpenVipWindow OpenVipWindow = new OpenVipWindow();
                    OpenVipWindow.ShowDialog();
                    return;
                }
            }
            if (!Demo.Properties.Settings.Default.isRegistered)
            {
                if (Demo.Properties.Settings.Default.s2tNum > 6)
                {
                    _li.Clear();
                    if (MessageBox.Show("未注册版最多只能试用7次", "请先注册", MessageBoxButton.OKCancel).Equals(MessageBoxResult.OK))
                    {
                        ((MainWindow)Window.GetWindow(this)).Register();
                    }
                    return;
                }
            }
            // "temp" is relative to the current directory. Resampled files and Timer segments are
            // written there.
            if (!System.IO.Directory.Exists("temp"))
            {
                System.IO.Directory.CreateDirectory("temp");
            }
            // Runs off the UI thread, so each control change is posted to the Dispatcher.
            Action a = () =>
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(delegate
                {
                    chooseFilesBtn.IsEnabled = false;
                    StartStopImage.Source = new BitmapImage(new Uri("pack://application:,,,/Skin/stop.png"));
                    StartStopTextBlock.Text = "停止";
                    statusProgressbar.Visibility = Visibility.Visible;
                    statusProgressbar.Value = 0;
                    msgTextBlock.Text = "0%";
                }));
                try
                {
                    forSpeech2Text();
                }
                catch (System.Exception ex)
                {
                    // Any exception that escapes the batch appears in msgTextBlock, and the
                    // closing block below still runs.
                    showError(ex.Message);
                }
                // Resets the button and adds one to s2tNum once per batch, whether it finished,
                // was stopped or failed.
                this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(delegate
                {
                    chooseFilesBtn.IsEnabled = true;
                    StartStopImage.Source = new BitmapImage(new Uri("pack://application:,,,/Skin/start.png"));
                    StartStopTextBlock.Text = "转写";
                    Demo.Properties.Settings.Default.s2tNum += 1;
                    Demo.Properties.Settings.Default.Save();
                }));
            };
            // Action.BeginInvoke queues the batch on the thread pool, so start returns at once and
            // the UI stays responsive.
            a.BeginInvoke(null, null);
        }


        private void start2()
        {
            // Playback engines process files one after another through MediaPlayer events;
            // _curIndex tracks the file being played.
            _ForceStop = false;
            if (_li.Count < 1)
            {
                MessageBox.Show("请选择转写的文件");
                return;
            }
            if (engineType == EngineType.sys)
            {
                if (Demo.Properties.Settings.Default.isRegistered)
                {
                    string v = Util.OperateHttpWeb.Verification(Properties.Settings.Default.RegisterCode);
                    if (v.IndexOf("success") == -1)
                    {
                        MessageBox.Show("您已经退出登录，请重新注册");
                        return;
                    }
                }
                if (!Demo.Properties.Settings.Default.isRegistered)
                {
                    if (Demo.Properties.Settings.Default.s2tNum > 6)
                    {
                        _li.Clear();
                        if (MessageBox.Show("未注册版最多只能试用7次", "请先注册", MessageBoxButton.OKCancel).Equals(MessageBoxResult.OK))
                        {
                            ((MainWindow)Window.GetWindow(this)).Register();
                        }
                        return;
                    }
                }
            }
            if (!System.IO.Directory.Exists("temp"))
            {
                System.IO.Directory.CreateDirectory("temp");
            }
            // enginePath comes from engineiFlyRBtn_Checked or engineSogouRBtn_Checked, and it is
            // blank when no install was found.
            if (EngineType.ifly == engineType)
            {
                if (string.IsNullOrWhiteSpace(enginePath))
                {
                    MessageBox.Show("请先安装讯飞输入法");
                    return;
                }
                // Any running iFlyVoice instance is closed, then the copy in the install folder is
                // started. Replace maps the uninstall.exe path to iFlyVoice.exe in the same
                // folder, and a path that does not contain that name is started unchanged.
                AppTool.CloseApp("iFlyVoice");
                Process.Start(enginePath.Replace("\\uninstall.exe"
                    , "\\iFlyVoice.exe"));
            }
            else if (EngineType.sogou == engineType)
            {
                if (string.IsNullOrWhiteSpace(enginePath))
                {
                    MessageBox.Show("请先安装搜狗输入法");
                    return;
                }
                // The sogou engine needs its SGSmartAssistant process to be running already; this
                // page does not start it.
                if (!AppTool.HasApp("SGSmartAssistant"))
                {
                    MessageBox.Show("请先开启搜狗输入法语音输入");
                    return;
                }
            }
            // The UI switches to the running state only once the engine checks pass, so a failed
            // check leaves the file chooser and the start button as they were.
            chooseFilesBtn.IsEnabled = false;
            StartStopImage.Source = new BitmapImage(new Uri("pack://application:,,,/Skin/stop.png"));
            StartStopTextBlock.Text = "停止";
            statusProgressbar.Visibility = Visibility.Visible;
            statusProgressbar.Value = 0;
            msgTextBlock.Text = "0%";
            try
            {
                _curIndex = 0;
                // Each start creates a new player and subscribes its handlers. StartPlay opens the
                // first file, and MediaOpened then starts the polling timer.
                mediaPlayer = new MediaPlayer();
                mediaPlayer.MediaOpened += MediaPlayer_MediaOpened;
                mediaPlayer.MediaEnded += MediaPlayer_MediaEnded;
                StartPlay();
            }
            catch (Exception e)
            {
                showError(e.Message);
            }
        }

        private void StartPlay()
        {
            // ElementAt throws if _curIndex is past the end. start2 checks that the list is not
            // empty, and MediaEnded advances the index only while it is in range.
            VoiceFileInfo vfi = _li.ElementAt(_curIndex);
            mediaPlayer.Open(new Uri(vfi.Path, UriKind.RelativeOrAbsolute));
            mediaPlayer.Play();
        }

        private void MediaPlayer_MediaEnded(object sender, EventArgs e)
        {
            try
            {
                // Stops polling first so that no Tick runs while the file is being finished.
                if (mDataTimer != null)
                {
                    if (mDataTimer.IsEnabled)
                    {
                        mDataTimer.Stop();
                    }
                }
                statusProgressbar.Value = 100;
                msgTextBlock.Text = "100%";
                _li.ElementAt(_curIndex).Status = "转写完成";
                dataGrid.Items.Refresh();
                // Runs on the thread pool. It waits 5 s, makes one last text() call on the UI
                // thread so that text appearing in that window is still captured, saves this
                // file's results, and then either plays the next file or resets the button.
                Action a = () =>
                {
                    Thread.Sleep(5000);
                    // text() reads richTextBox, so it runs on the UI thread.
                    this.Dispatcher.Invoke(new Action(text));
                    UIShell.WpfShellPlugin.OperateSaveFile.saveResult(_li.ElementAt(_curIndex).Path, _dataResults, "LFASR_STANDARD_RECORDED_AUDIO");
                    this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(delegate
                    {
                        // The index moves only here, after the save, so the save above uses the
                        // file that just ended.
                        _curIndex++;
                        if (_curIndex < _li.Count)
                        {
                            StartPlay();
                        }
                        else
                        {
                            chooseFilesBtn.IsEnabled = true;
                            StartStopImage.Source = new BitmapImage(new Uri("pack://application:,,,/Skin/start.png"));
                            StartStopTextBlock.Text = "转写";
                        }
                        // Playback engines count one run per file, unlike start, which counts once
                        // per batch.
                        Demo.Properties.Settings.Default.s2tNum += 1;
                        Demo.Properties.Settings.Default.Save();
                    }));
                };
                a.BeginInvoke(null, null);
            }
            catch
            {

            }
        }

        private void MediaPlayer_MediaOpened(object sender, EventArgs e)
        {
            try
            {
                // Every timestamp text() makes for this file is measured from here.
                curTime = System.DateTime.Now;
                this.richTextBox.Document.Blocks.Clear();
                _li.ElementAt(_curIndex).Status = "转写中...";
                dataGrid.Items.Refresh();
                // A new list per file, so results from the previous file are not saved with this
                // one.
                _dataResults = new List<DataResult>();
                // The timer is created and subscribed only once, so later files reuse it without
                // adding a second Tick handler.
                if (mDataTimer == null)
                {
                    mDataTimer = new System.Windows.Threading.DispatcherTimer();
                    mDataTimer.Tick += new EventHandler(DataTimer_Tick);
                    mDataTimer.Interval = TimeSpan.FromSeconds(0.5);
                }
                mDataTimer.Start();
            }
            catch
            {

            }
        }

        private System.Windows.Threading.DispatcherTimer mDataTimer;
        private MediaPlayer mediaPlayer;
        private int _curIndex;

        private void DataTimer_Tick(object sender, EventArgs e)
        {
            // Progress is position over duration; 30 s played of a 120 s file gives 0.25, shown as
            // 25%.
            double cur = mediaPlayer.Position.TotalSeconds;
            double all = mediaPlayer.NaturalDuration.TimeSpan.TotalSeconds;
            var progress = cur / all;
            statusProgressbar.Value = progress * 100;
            // The text box is focused on every tick while the file plays.
            richTextBox.Focus();
            msgTextBlock.Text = Math.Round(progress * 100, 0).ToString() + "%";
            text();
        }


        private void text()
        {
            try
            {
                // Rebuilds _dataResults from the whole box text. Sentences are split on "。", and
                // the count of pieces is compared with the count of stored results.
                TextRange tr = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                String text = tr.Text;
                if (string.IsNullOrWhiteSpace(text))
                {
                    return;
                }
                String[] li = text.Split(new string[] { "。" }, StringSplitOptions.RemoveEmptyEntries);
                if (li == null || li.Length < 1)
                {
                    return;
                }
                // A last piece that is only a line break, which follows a final "。", is dropped so
                // that it does not count as a sentence.
                if ("\r\n".Equals(li.Last()) || "\r".Equals(li.Last()) || "\n".Equals(li.Last()))
                {
                    ArrayList arrayList = new ArrayList(li);
                    arrayList.RemoveAt(arrayList.Count - 1);
                    li = (string[])arrayList.ToArray(typeof(String));
                }
                // Fewer pieces than results, for example after the box was edited, leaves the list
                // unchanged.
                if (li.Length < _dataResults.Count)
                {
                    return;
                }
                // Equal counts mean the last sentence is still growing: its text and end time are
                // refreshed to now.
                if (li.Length == _dataResults.Count)
                {
                    double ed = System.DateTime.Now.Subtract(curTime).TotalMilliseconds;
                    _dataResults.Last().Ed = ((int)ed);
                    _dataResults.Last().Onebest = li[li.Length - 1].Trim();
                }
                else
                {
                    // More pieces add one result for the first sentence not yet stored, running
                    // from the previous end (or 0) to now. For example, with 2 stored results and
                    // the text "a。b。c", "c" is added with Bg equal to the second result's Ed; the
                    // next tick then only updates "c".
                    DataResult dr = new DataResult();
                    if (_dataResults.Count == 0)
                    {
                        dr.Bg = 0;
                    }
                    else
                    {
                        dr.Bg = _dataResults.Last().Ed;
                    }
                    double ed = System.DateTime.Now.Subtract(curTime).TotalMilliseconds;
                    dr.Ed = ((int)ed);
                    dr.Onebest = li[_dataResults.Count].Trim();
                    _dataResults.Add(dr);
                }
            }
            catch
            {

            }
        }

        public static System.Threading.Semaphore sem = new System.Threading.Semaphore(0, 1);

        private void forSpeech2Text()
        {
            // Files run strictly one after another on the calling thread. _ForceStop is checked
            // only after a file has finished.
            foreach (var vfi in _li)
            {
                forSpeech2TextOne(vfi);
                if (_ForceStop)
                {
                    return;
                }
            }
        }

        private void forSpeech2TextOne(VoiceFileInfo vfi)
        {
            // Status is set before the UI refresh is posted, so the grid shows it as in progress.
            vfi.Status = "转写中...";
            this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(delegate
            {
                this.richTextBox.Document.Blocks.Clear();
                //刷新数据
                dataGrid.ItemsSource = null;
                dataGrid.ItemsSource = _li;
            }));
            // Every branch below reads vfi.tempPath, so the resampled copy must exist first.
            ResamplerOne(vfi);
            Boolean result = true;
            if (splitType == SplitType.Stream)
            {
                result = doSpeech2TextOneHttp(vfi);
            }
            else if (splitType == SplitType.Intelligence)
            {
                result = doS2TWebSocket(vfi);
            }
            else
            {
                // Timer results are saved here. Stream and Intelligence save inside their own
                // methods, and the Timer branch always reports success.
                List<DataResult> resultList = doSpeech2TextOne(vfi);
                UIShell.WpfShellPlugin.OperateSaveFile.saveResult(vfi.Path, resultList, "LFASR_STANDARD_RECORDED_AUDIO");
            }
            if (result)
            {
                vfi.Status = "转写完成";
            }
            else
            {
                vfi.Status = "转写失败";
            }
            vfi.type = "录音转写";
            vfi.operateTime = System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToShortTimeString();
            // The log entry is written locally and also sent as JSON; any failure in either is
            // ignored.
            try
            {
                UIShell.WpfShellPlugin.OperateSaveFile.saveLog(vfi);

                String json = JsonConvert.SerializeObject(vfi);
                AlibabaLog.PutData(AlibabaLog.Lyzx, json, "s2t");
            }
            catch
            {

            }
            // Setting ItemsSource to null and back rebuilds the rows, so the changed Status values
            // appear.
            this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(delegate
            {
                //刷新数据
                dataGrid.ItemsSource = null;
                dataGrid.ItemsSource = _li;
            }));
        }

        private void ResamplerOne(VoiceFileInfo vfi)
        {
            // A .wav or .WAV file already at 16 kHz, 16-bit mono is used in place; anything else
            // is converted.
            if (vfi.Path.EndsWith(".wav") || vfi.Path.EndsWith(".WAV"))
            {
                if (FFmpegUtil.IsWaveFormat(vfi.tempPath, 16000, 16, 1))
                {
                    vfi.tempPath = vfi.Path;
                    return;
                }
            }
            // The converted file is temp\<name without extension>temp.wav, so "talk.mp3" becomes
            // temp\talktemp.wav. A name without a dot makes LastIndexOf return -1, and Substring
            // then throws.
            vfi.tempPath = String.Format("temp\\{0}temp.wav", vfi.Name.Substring(0, vfi.Name.LastIndexOf('.')));
            FFmpegUtil.Convert(vfi.Path, vfi.tempPath, 16000, 16, 1, false);
        }

        private List<DataResult> doSpeech2TextOne(VoiceFileInfo vfi)
        {
            List<DataResult> resultList = new List<DataResult>();
            // Consecutive split points are the bounds of each segment. For a 12.4 s file with
            // splitSecond 5, the points are 0, 5, 10 and 12.4, which give three segments.
            List<TimeSpan> splitPoints = getSplitPoint(vfi);
            for (int i = 1; i < splitPoints.Count; i++)
            {
                // For unregistered copies, the first segment that starts after five minutes is
                // replaced by a trial marker, and the loop ends.
                if (splitPoints.ElementAt(i - 1).CompareTo(TimeSpan.FromMinutes(5)) > 0)
                {
                    if (!Demo.Properties.Settings.Default.isRegistered)
                    {
                        DataResult dr = new DataResult();
                        dr.Bg = (int)splitPoints.ElementAt(i - 1).TotalMilliseconds;
                        dr.Ed = (int)splitPoints.ElementAt(i).TotalMilliseconds;
                        dr.Onebest = "-----------未注册版为您试转前5分钟---------";
                        showSpeech2TextPart(dr, vfi);
                        resultList.Add(dr);
                        break;
                    }
                }
                // A failed segment adds a null entry, because doSpeech2TextPart returns null on
                // error.
                resultList.Add(doSpeech2TextPart(vfi, splitPoints.ElementAt(i - 1), splitPoints.ElementAt(i)));
                // Stop is checked after each segment, so the segment in progress always completes.
                if (_ForceStop)
                {
                    break;
                }
            }
            return resultList;
        }

        private List<TimeSpan> getSplitPoint(VoiceFileInfo vfi)
        {
            var splitPoints = new System.Collections.Generic.List<TimeSpan>();
            // Whole seconds divided by splitSecond give the number of full segments. For 12.4 s
            // with splitSecond 5, i is 2, which adds the points 0, 5 and 10.
            int i = ((int)vfi.Len.TotalSeconds) / splitSecond;
            for (var j = 0; j < i + 1; j++)
            {
                splitPoints.Add(TimeSpan.FromSeconds(j * splitSecond));
            }
            // A remainder adds the exact length as the last point; 12.4 % 5 is 2.4, so 12.4 s is
            // added. A length of exactly 10 s adds nothing, and a length under one second yields
            // only point 0, so no segments are made.
            if (vfi.Len.TotalSeconds % splitSecond > 0)
            {
                splitPoints.Add(vfi.Len);
            }
            return splitPoints;
        }

        private DataResult doSpeech2TextPart(VoiceFileInfo vfi, TimeSpan timeSpan1, TimeSpan timeSpan2)
        {
            try
            {
                // A reversed range gives null without any work.
                if (timeSpan1.CompareTo(timeSpan2) > 0)
                {
                    return null;
                }
                showProgress(vfi, timeSpan1);
                DataResult dr = new DataResult();
                dr.Bg = ((int)timeSpan1.TotalMilliseconds);
                dr.Ed = ((int)timeSpan2.TotalMilliseconds);
                // Each segment file is named from its start time as hours-minutes-seconds, so
                // segments of one file do not collide, but the next file reuses and overwrites the
                // same names.
                string tempPath = String.Format("temp\\{0}-{1}-{2}.wav", timeSpan1.Hours, timeSpan1.Minutes, timeSpan1.Seconds);
                FFmpegUtil.GetSegment(vfi.tempPath, tempPath, timeSpan1, timeSpan2, false);
                // The blocking native call recognises the segment. Its ANSI result becomes this
                // segment's text.
                String onebest = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(text_to_speech(login_params, session_begin_params, tempPath));
                dr.Onebest = onebest;
                showSpeech2TextPart(dr, vfi);
                showProgress(vfi, timeSpan2);
                return dr;
            }
            catch (Exception e)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(delegate
                {
                    MessageBox.Show("出错了：" + e.Message);
                }));
            }
            return null;
        }

        private void showProgress(VoiceFileInfo vfi, TimeSpan timeSpan2)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(delegate
            {
                // Percent is elapsed time over file length, truncated; 30 s of 120 s gives 25.
                int percent = (int)(timeSpan2.TotalSeconds / vfi.Len.TotalSeconds * 100);
                statusProgressbar.Value = percent;
                msgTextBlock.Text = percent.ToString() + "%";
            }));
        }

        private void showSpeech2TextPart(DataResult dr, VoiceFileInfo vfi)
        {
            // Appends the text both to the box and to the per-file transcript text file on the UI
            // thread.
            this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(delegate
            {
                this.richTextBox.AppendText(dr.Onebest);
                richTextBox.ScrollToEnd();
                AppendText(dr.Onebest, vfi);
            }));
        }

        private void showSpeech2TextPart4Http(SpeechRecognitionResponse response)
        {
            // A reply whose message is not "success" has that message shown as a finished slice
            // with zero times, so the error text appears in the box and in the saved results.
            if (!"success".Equals(response.message))
            {
                DataResult dr = new DataResult();
                dr.Onebest = response.message;
                dr.Bg = 0;
                dr.Ed = 0;
                doShowSpeech2TextPart(dr, 2);
                return;
            }
            if (response.result_list == null)
            {
                return;
            }
            // Each partial or final result is forwarded with its slice_type. doShowSpeech2TextPart
            // treats 2 as the end of a sentence.
            foreach (SpeechRecognitionResponseResult result in response.result_list)
            {
                DataResult dr = new DataResult();
                dr.Onebest = result.voice_text_str;
                dr.Bg = result.start_time;
                dr.Ed = result.end_time;
                doShowSpeech2TextPart(dr, result.slice_type);
            }
        }
        /// <summary>
        /// Timed sentences for the file being processed. Each path replaces the list when a file
        /// starts, and saveResult reads it when the file ends.
        /// </summary>
        private List<DataResult> _dataResults;
        private void doShowSpeech2TextPart(DataResult dr, int sliceType)
        {
            // The last paragraph always holds the sentence in progress: its text is replaced by
            // each new result, and the last entry of _dataResults is replaced to match.
            this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(delegate
            {
                Paragraph pgraph = null;
                if (this.richTextBox.Document.Blocks.LastBlock != null)
                {
                    pgraph = this.richTextBox.Document.Blocks.LastBlock as Paragraph;
                }
                else
                {
                    pgraph = new Paragraph();
                    this.richTextBox.Document.Blocks.Add(pgraph);
                    richTextBox.ScrollToEnd();
                }
                Run run = new Run(dr.Onebest);
                pgraph.Inlines.Clear();
                pgraph.Inlines.Add(run);
                if (_dataResults.Count > 0)
                {
                    // Removing the last entry before adding dr keeps one entry per sentence while
                    // partial results for that sentence keep arriving.
                    _dataResults.Remove(_dataResults.Last());
                }
                // Slice type 2 closes the sentence. It is written to the transcript file, a new
                // empty paragraph begins, and an empty placeholder is added for the next partial
                // result to replace. For example, partials "he" and "hello" each replace the last
                // entry, and a final "hello." is kept, followed by a placeholder.
                if (sliceType == 2)
                {
                    AppendText(dr.Onebest, voiceFileInfo_);
                    Paragraph pp = new Paragraph();
                    this.richTextBox.Document.Blocks.Add(pp);
                    richTextBox.ScrollToEnd();
                    _dataResults.Add(dr);
                    _dataResults.Add(new DataResult());
                }
                else
                {
                    _dataResults.Add(dr);
                }
            }));
        }

        /// <summary>
        /// The file being streamed. Each streaming entry point sets it, and the send threads and
        /// socket callbacks read it.
        /// </summary>
        private VoiceFileInfo voiceFileInfo_;
        private void showSpeech2TextPartWebSocket(Cn cn)
        {
            // Only results of type "0" are shown and stored.
            if ("0".Equals(cn.st.type))
            {
                DataResult dr = new DataResult();
                dr.Onebest = cn.result;
                dr.Bg = Convert.ToInt32(cn.st.bg);
                dr.Ed = Convert.ToInt32(cn.st.ed);
                showSpeech2TextPart(dr, voiceFileInfo_);
                _dataResults.Add(dr);
            }
            this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(delegate
            {
                var result1 = cn.result;
                if ("1".Equals(cn.st.type))
                {
                    result1 += "...";
                }
            }));
        }

        private void AppendText(string onebest, VoiceFileInfo vfi)
        {
            // Opened in append mode on each call, so the transcript "<Path>-文稿-转写结果.txt" beside
            // the source file keeps growing across runs.
            FileStream stream = new FileStream(vfi.Path + "-文稿-转写结果.txt",
FileMode.Append);
            StreamWriter write = new StreamWriter(stream);
            write.Write(onebest);
            write.Flush();
            write.Close();
            stream.Close();
        }

        private void stopBtn_Click(object sender, RoutedEventArgs e)
        {

        }

        private void playBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With nothing selected, the first row is selected and used; the file opens in its
                // associated program. Errors, including an empty grid, are ignored.
                VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                if (vfi == null)
                {
                    dataGrid.SelectedIndex = 0;
                    vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                }
                Process.Start(vfi.Path);
            }
            catch (Exception ex)
            {
            }
        }

        private void openDocBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                if (vfi == null)
                {
                    dataGrid.SelectedIndex = 0;
                    vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                }
                string path1 = vfi.Path;
                // When the Myself setting is on, the result is looked for in the configured folder
                // under the same file name. Substring keeps the leading backslash, so a Path of
                // "D:\out" and the file "C:\a\b.mp3" give "D:\out\b.mp3-文稿-转写结果.doc".
                if (ConfigMy.GetSettings().Myself)
                {
                    path1 = ConfigMy.GetSettings().Path + path1.Substring(path1.LastIndexOf("\\"));
                }
                string docPath = path1 + "-文稿-转写结果.doc";
                if (File.Exists(docPath))
                {
                    Process.Start(docPath);
                }
                else
                {
                    MessageBox.Show("不存在该语音文件对应的转写结果");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void openFolderBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the folder of the first listed file, mapped to the configured output
                // folder in the same way as openDocBtn_Click.
                if (dataGrid.HasItems)
                {
                    string path1 = ((VoiceFileInfo)dataGrid.Items.GetItemAt(0)).Path;
                    if (ConfigMy.GetSettings().Myself)
                    {
                        path1 = ConfigMy.GetSettings().Path + path1.Substring(path1.LastIndexOf("\\"));
                    }
                    FileInfo file = new FileInfo(path1);
                    Process.Start(file.DirectoryName);
                }
                else
                {
                    MessageBox.Show("没有转写文件");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void mandarinRBtn_Checked(object sender, RoutedEventArgs e)
        {
            // Both strings change together: the native and WebSocket paths read
            // session_begin_params, and the HTTP path reads engineModelType_.
            session_begin_params = "sub = iat, domain = iat, language = zh_cn, accent = mandarin, sample_rate = 16000, result_type = plain, result_encoding = gb2312";
            engineModelType_ = "16k_zh";
        }

        private void cantoneseRBtn_Checked(object sender, RoutedEventArgs e)
        {
            // Only warns here; the language still switches, and start refuses the Cantonese and
            // Intelligence pairing later.
            if (splitType == SplitType.Intelligence)
            {
                MessageBox.Show("粤语暂不支持智能断句");
            }
            session_begin_params = "sub = iat, domain = iat, language = zh_cn, accent = cantonese, sample_rate = 16000, result_type = plain, result_encoding = gb2312";
            engineModelType_ = "16k_ca";
        }

        private void enRBtn_Checked(object sender, RoutedEventArgs e)
        {
            session_begin_params = "sub = iat, domain = iat, language = en_us, sample_rate = 16000, result_type = plain, result_encoding = gb2312";
            engineModelType_ = "16k_en";
        }

        private void IntelligenceBtn_Checked(object sender, RoutedEventArgs e)
        {
            splitType = SplitType.Intelligence;
        }

        private void timerBtn_Checked(object sender, RoutedEventArgs e)
        {
            splitType = SplitType.Timer;
        }

        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = e.AddedItems[0].ToString();
            // Expects text of the form "<number>秒"; anything else throws from Int32.Parse.
            splitSecond = Int32.Parse(item.Replace("秒", ""));
        }

        private void editBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The editor requires a successful online verification and a membership level in
                // the reply.
                string v = Util.OperateHttpWeb.Verification(Properties.Settings.Default.RegisterCode);
                if (v.IndexOf("success") == -1)
                {
                    MessageBox.Show("您已经退出登录，请重新注册");
                    return;
                }
                if (v.IndexOf("基础版") == -1 && v.IndexOf("高级版") == -1)
                {
                    MessageBox.Show("该功能需要开通会员");
                    OpenVipWindow OpenVipWindow = new OpenVipWindow();
                    OpenVipWindow.ShowDialog();
                    return;
                }
                // Both input-method processes are closed before the editor opens.
                AppTool.CloseApp("iFlyVoice");
                AppTool.CloseApp("SGSmartAssistant");
                VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                if (vfi == null)
                {
                    dataGrid.SelectedIndex = 0;
                    vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                }
                if (vfi == null)
                {
                    MessageBox.Show("没有录音文件");
                    return;
                }
                EditWindow editWindow = new EditWindow(vfi);
                editWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        private void Remember()
        {
            try
            {
                // A missing or unreadable file throws into the empty catch, and the page keeps its
                // designer defaults.
                RememberModel RememberModel = JsonConvert.DeserializeObject<RememberModel>(JsonFileHelper.Read(AppDomain.CurrentDomain.BaseDirectory + "lyzx.json"));
                // With no saved state, the ifly engine (index 1) is selected.
                int index = 1;

                if (RememberModel != null)
                {
                    index = RememberModel.index;
                }

                switch (index)
                {
                    case 0:
                        engineSysRBtn.IsChecked = true;
                        // The Checked handler is also called directly, so engineType and
                        // enginePath are set here. An index outside 0 to 2 selects nothing.
                        engineSysRBtn_Checked(null, null);
                        break;
                    case 1:
                        engineiFlyRBtn.IsChecked = true;
                        engineiFlyRBtn_Checked(null, null);
                        break;
                    case 2:
                        engineSogouRBtn.IsChecked = true;
                        engineSogouRBtn_Checked(null, null);
                        break;
                }
                if (RememberModel == null)
                {
                    return;
                }
                // The saved files are restored as they were, including their stored Status and
                // tempPath.
                foreach (VoiceFileInfo fi in RememberModel.li)
                {
                    _li.Add(fi);
                }
                dataGrid.ItemsSource = null;
                dataGrid.ItemsSource = _li;
                richTextBox.AppendText(RememberModel.content);
            }
            catch
            {
            }
        }

        private void streamBtn_Checked(object sender, RoutedEventArgs e)
        {
            splitType = SplitType.Stream;
        }



        private bool doSpeech2TextOneHttp(VoiceFileInfo vfi)
        {
            // Recorded for SendAudioDataHttp, which reads tempPath from it.
            voiceFileInfo_ = vfi;
            string appId = "-1";
            string secretId = null;
            // A card is requested for the file's length in whole seconds. Its appId and secret are
            // stored encrypted and are decrypted here.
            RechargeCard card = RechargeCardTool.getRechargeCardPublic(Properties.Settings.Default.RegisterCode, (int)vfi.tempLen.TotalSeconds, "Real_time_ASR_Tencent");
            if (card != null)
            {
                appId = AESUtil.AesDecrypt(card.appId, AESUtil.AESPW);
                secretId = AESUtil.AesDecrypt(card.secretKey, AESUtil.AESPW);
            }
            else
            {
                showError("服务器繁忙");
                return false;
            }
            _dataResults = new List<DataResult>();
            SendAudioDataHttp(appId, secretId,card);
            // doShowSpeech2TextPart fills _dataResults in callbacks queued at SystemIdle; an Invoke at
            // the same priority returns after all of them, so the save sees the whole list.
            this.Dispatcher.Invoke(DispatcherPriority.SystemIdle, new Action(delegate { }));
            UIShell.WpfShellPlugin.OperateSaveFile.saveResult(vfi.Path, _dataResults, "LFASR_STANDARD_RECORDED_AUDIO");
            return true;
        }



        /// <summary>
        /// Posts the resampled file in 6400-byte chunks, one every 200 ms. At 16 kHz with 16-bit
        /// mono samples, 6400 bytes are 3200 samples, which is 200 ms of audio. The sequence number
        /// starts at 0 and rises by one per chunk.
        /// </summary>
        private void SendAudioDataHttp(string appId, string secretId, RechargeCard card)
        {
            FileStream fs;
            try
            {
                fs = new FileStream(voiceFileInfo_.tempPath, FileMode.Open);
            }
            catch (Exception E)
            {
                throw;
            }
            long fileLen = fs.Length;
            byte[] bytes = new byte[6400];
            int chunckedSize = bytes.Length; //payloadMaxsize
            int readSize = 0;
            long fileSeek = 0;
            long lastSendTS = 0;
            TimeSpan timeSpan = TimeSpan.Zero;

            int slice_type = 0;
            AsrConfig asrConfig = new AsrConfig(Int32.Parse(appId), secretId, "secretKey");
            SpeechRecognitionRequest asrRequest = new SpeechRecognitionRequest(engineModelType_);
            HttpUtilTencent httpUtilTencent = new HttpUtilTencent(asrConfig, asrRequest);
            // The loop keeps running at a remaining length of 0, so after the last data chunk one
            // more pass reads 0 bytes and posts the end flag. For example, a 16000-byte file is
            // sent as 6400, 6400 and 3200 bytes, followed by the end request.
            while (fileLen >= 0)
            {
                System.Threading.Thread.Sleep(200);
                // The file position is set from fileSeek on each pass instead of relying on the
                // stream's own position.
                fs.Position = fileSeek;
                if (fileLen < chunckedSize)
                {
                    readSize = fs.Read(bytes, 0, Convert.ToInt32(fileLen));
                }
                else
                {
                    readSize = fs.Read(bytes, 0, chunckedSize);
                }
                SpeechRecognitionResponse response = null;
                // Only the bytes just read are posted: a short last chunk, or the end-flag
                // request, would otherwise carry stale audio left in the buffer.
                byte[] data = bytes;
                if (readSize < bytes.Length)
                {
                    data = new byte[readSize];
                    Array.Copy(bytes, data, readSize);
                }
                if (readSize == 0)
                {
                    response = httpUtilTencent.HttpPost(data, slice_type, 1, card);
                    // The reply to the end flag carries the final result of the last sentence.
                    showSpeech2TextPart4Http(response);
                    break;
                }
                else
                {
                    response = httpUtilTencent.HttpPost(data, slice_type, 0, card);
                    slice_type++;
                    showSpeech2TextPart4Http(response);
                    fileSeek += readSize;
                    fileLen -= readSize;
                    // The interval check only logs sends that come sooner than 200 ms; it does not
                    // delay them.
                    var currentSendTS = long.Parse(aliyun_api_gateway_sdk.Util.DateUtil.ConvertDateTimeInt(DateTime.Now));
                    if (lastSendTS == 0)
                    {
                        lastSendTS = long.Parse(aliyun_api_gateway_sdk.Util.DateUtil.ConvertDateTimeInt(DateTime.Now));
                    }
                    else
                    {
                        var intervalTS = currentSendTS - lastSendTS;
                        if (intervalTS < 200)
                        {
                            Console.WriteLine("error time interval: " + intervalTS + " ms");
                        }
                    }
                    // Progress counts 200 ms per chunk posted, not the reply's timing.
                    timeSpan = timeSpan.Add(TimeSpan.FromMilliseconds(200));
                    showProgress(voiceFileInfo_, timeSpan);
                    // The trial cut-off and a stop both leave the loop without posting the end
                    // flag.
                    if (!Demo.Properties.Settings.Default.isRegistered)
                    {
                        if (timeSpan.CompareTo(TimeSpan.FromMinutes(5)) > 0)
                        {
                            DataResult dr = new DataResult();
                            dr.Onebest = "-----------未注册版为您试转前5分钟---------";
                            showSpeech2TextPart(dr, voiceFileInfo_);
                            break;
                        }
                    }
                    if (_ForceStop)
                    {
                        break;
                    }
                }
            }
            Console.WriteLine("end of line");
            fs.Close();
        }

        private bool doSpeech2TextOneWebSocket(VoiceFileInfo vfi)
        {
            voiceFileInfo_ = vfi;
            // One count. Websocket_Closed or Websocket_Error releases the Wait below.
            countdownEvent = new CountdownEvent(1);
            var APPID = ConfigMy.APPID;
            var SECRET_KEY = ConfigMy.SECRET_KEY;
            // The ConfigMy defaults are used only until a card arrives; without a card the file is
            // not sent.
            RechargeCard card = RechargeCardTool.getRechargeCardByS2T(Properties.Settings.Default.RegisterCode, (int)vfi.tempLen.TotalSeconds);
            if (card != null)
            {
                APPID = AESUtil.AesDecrypt(card.appId, AESUtil.AESPW);
                SECRET_KEY = AESUtil.AesDecrypt(card.secretKey, AESUtil.AESPW);
            }
            else
            {
                showError("服务器繁忙");
                return false;
            }
            _dataResults = new List<DataResult>();
            var url = ConfigMy.BASE_URL + IFlyAuthorizationUtil.getHandShakeParams(APPID,
           SECRET_KEY);
            // Websocket_Opened starts SendAudioData on its own thread, and results arrive through
            // Websocket_MessageReceived.
            websocket = new WebSocket(url, "");
            websocket.Opened += Websocket_Opened;
            websocket.Error += Websocket_Error;
            websocket.Closed += Websocket_Closed;
            websocket.MessageReceived += Websocket_MessageReceived;
            websocket.Open();
            // Blocks the worker until the connection closes or fails, then saves whatever
            // _dataResults holds.
            countdownEvent.Wait();
            UIShell.WpfShellPlugin.OperateSaveFile.saveResult(vfi.Path, _dataResults, "LFASR_STANDARD_RECORDED_AUDIO");
            return true;
        }

        private void showError(string v)
        {
            // Callable from any thread; the text is posted to msgTextBlock.
            this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(delegate
            {
                msgTextBlock.Text = v;
            }));
        }

        private void Websocket_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            try
            {
                // The frame is parsed into a result with a type. showSpeech2TextPartWebSocket
                // keeps the type "0" results.
                var cn = Demo.ifly.util.IFlyWebSocketContent.getContent(e.Message);
                Console.WriteLine(cn.result);
                showSpeech2TextPartWebSocket(cn);
            }
            catch (Exception ep)
            {
                Console.WriteLine(ep.Message);
            }
        }

        private void Websocket_Closed(object sender, EventArgs e)
        {
            try
            {
                // Releases doSpeech2TextOneWebSocket, then reports the elapsed time since the
                // session opened as usage on the card.
                if (countdownEvent != null)
                {
                    countdownEvent.Signal();
                }
                Console.WriteLine("Websocket_Closed" + e.ToString());
                //更新使用时间
                RechargeCardTool.FillRechargeCardTime(Properties.Settings.Default.RegisterCode, System.DateTime.Now.Subtract(Websocket_Opened_Time));
            }
            catch
            {

            }
        }

        private void Websocket_Error(object sender, SuperSocket.ClientEngine.ErrorEventArgs e)
        {
            try
            {
                // An error also releases the waiting worker, so a failed connection does not block
                // it for ever.
                if (countdownEvent != null)
                {
                    countdownEvent.Signal();
                }
                Console.WriteLine("Websocket_Error" + e.Exception.Message);
            }
            catch
            {

            }
        }

        private void Websocket_Opened(object sender, EventArgs e)
        {
            try
            {
                Console.WriteLine(e);
                // The sending runs on a new thread so that this socket callback returns at once.
                Websocket_Opened_Time = System.DateTime.Now;
                Thread thread = new Thread(new ThreadStart(SendAudioData));
                thread.Start();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Sends raw bytes of tempPath in ConfigMy.CHUNCKED_SIZE pieces, 40 ms apart, then a JSON
        /// text frame with end set to true. Progress counts 40 ms per chunk.
        /// </summary>
        private void SendAudioData()
        {
            FileStream fs;
            try
            {
                fs = new FileStream(voiceFileInfo_.tempPath, FileMode.Open);
            }
            catch (Exception E)
            {
                throw;
            }
            long fileLen = fs.Length;
            byte[] bytes = new byte[ConfigMy.CHUNCKED_SIZE];
            int chunckedSize = bytes.Length; //payloadMaxsize
            int readSize = 0;
            long fileSeek = 0;
            long lastSendTS = 0;
            TimeSpan timeSpan = TimeSpan.Zero;
            while (fileLen > 0)
            {
                Thread.Sleep(40);
                fs.Position = fileSeek;
                if (fileLen < chunckedSize)
                {
                    readSize = fs.Read(bytes, 0, Convert.ToInt32(fileLen));
                    // Each chunk is sent right after it is read, before the check for an empty
                    // read.
                    websocket.Send(bytes, 0, Convert.ToInt32(fileLen));
                }
                else
                {
                    readSize = fs.Read(bytes, 0, chunckedSize);
                    websocket.Send(bytes, 0, chunckedSize);
                }
                if (readSize == 0)
                {
                    break;
                }
                else
                {
                    fileSeek += readSize;
                    fileLen -= readSize;
                    var currentSendTS = long.Parse(aliyun_api_gateway_sdk.Util.DateUtil.ConvertDateTimeInt(DateTime.Now));
                    if (lastSendTS == 0)
                    {
                        lastSendTS = long.Parse(aliyun_api_gateway_sdk.Util.DateUtil.ConvertDateTimeInt(DateTime.Now));
                    }
                    else
                    {
                        var intervalTS = currentSendTS - lastSendTS;
                        if (intervalTS < 40)
                        {
                            Console.WriteLine("error time interval: " + intervalTS + " ms");
                        }
                    }
                    timeSpan = timeSpan.Add(TimeSpan.FromMilliseconds(40));
                    showProgress(voiceFileInfo_, timeSpan);
                    if (!Demo.Properties.Settings.Default.isRegistered)
                    {
                        if (timeSpan.CompareTo(TimeSpan.FromMinutes(5)) > 0)
                        {
                            DataResult dr = new DataResult();
                            dr.Onebest = "-----------未注册版为您试转前5分钟---------";
                            showSpeech2TextPart(dr, voiceFileInfo_);
                            break;
                        }
                    }
                    if (_ForceStop)
                    {
                        break;
                    }
                }
            }
            Console.WriteLine("end of line");
            fs.Close();
            // The end frame is sent in every case, including after a stop or the trial cut-off.
            websocket.Send("{\"end\": true}");
        }





        private bool doS2TWebSocket(VoiceFileInfo vfi)
        {
            _ForceStop = false;
            this.voiceFileInfo_ = vfi;
            countdownEvent = new CountdownEvent(1);
            // Minutes requested on the card: the length plus one, rounded to the nearest whole
            // number by Convert.ToInt32 (halves go to the even number). For example, 2.4 minutes
            // gives 3 and 2.5 minutes gives 4. Unregistered copies always request 5.
            var li = Convert.ToInt32(vfi.tempLen.TotalMinutes + 1);
            if (!Properties.Settings.Default.isRegistered)
            {
                li = 5;
            }
            string s2tAccount = Properties.Settings.Default.RegisterCode;
            _rechargeCard = RechargeCardTool.getRechargeCardPublic(s2tAccount, li, "s2t_ifly");

            // A missing card is reported, but the file is still sent using the ConfigMy defaults
            // in sendFirstFrame and getAuthUrl.
            if (_rechargeCard == null)
            {
                showError("服务器繁忙");
            }
            // WaveFileReader reads only the audio data after the WAV header. Its Length is the
            // number of data bytes, which SendAudioData4Part counts down.
            _waveFileReader = new WaveFileReader(vfi.tempPath);

            _fileStart = 0;
            _leftLength = _waveFileReader.Length;

            _ts = TimeSpan.Zero;
            _dataResults = new List<DataResult>();
            // Opens only the first session; Websocket_Closed4Part chains the later ones until the
            // file is used up.
            doS2TWebSocket4Part();
            // Blocks until Websocket_Closed4Part signals the last close, after which the reader is
            // released and the results are saved.
            countdownEvent.Wait();
            _waveFileReader.Dispose();
            _waveFileReader = null;
            UIShell.WpfShellPlugin.OperateSaveFile.saveResult(vfi.Path, _dataResults, "LFASR_STANDARD_RECORDED_AUDIO");
            return true;
        }

        private void doS2TWebSocket4Part()
        {
            // After a stop, no new session is opened. Websocket_Closed4Part then signals
            // countdownEvent itself.
            if (_ForceStop)
            {
                return;
            }
            // A new signed URL is built for each session because the signature includes the
            // current time.
            var url = getAuthUrl();
            // The session's starting _ts is recorded; Websocket_Closed4Part reopens only if _ts
            // moves past it.
            _sessionTs = _ts;
            websocket = new WebSocket(url, "");
            websocket.Opened += Websocket_Opened4Part;
            websocket.Error += Websocket_Error4Part;
            websocket.Closed += Websocket_Closed4Part;
            websocket.MessageReceived += Websocket_MessageReceived4Part;
            websocket.Open();
        }

        private void Websocket_Error4Part(object sender, SuperSocket.ClientEngine.ErrorEventArgs e)
        {
            // Only logs; countdownEvent is released in Websocket_Closed4Part.
            try
            {
                Console.WriteLine("Websocket_Error" + e.Exception.Message);
            }
            catch
            {

            }
        }

        private void Websocket_Opened4Part(object sender, EventArgs e)
        {
            try
            {
                // Adds a placeholder result that begins at the session's audio offset with Ed 0.
                // The first recognised text of the session fills it through AddDr2List.
                DataResult dataResult = new DataResult();
                dataResult.Bg = Convert.ToInt32(_ts.TotalMilliseconds);
                dataResult.Ed = 0;
                _dataResults.Add(dataResult);
                Thread thread = new Thread(new ThreadStart(SendAudioData4Part));
                thread.Start();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Sends one session: an opening frame, then up to 1500 audio chunks 40 ms apart, then a
        /// closing frame. The 1500-chunk cap is 60 s of _ts per session. The loop also ends when
        /// the file runs out, on a stop, or when the socket leaves the Open state.
        /// </summary>
        private void SendAudioData4Part()
        {
            try
            {
                //第一帧
                sendFirstFrame();
                //中间帧
                for (var i = 0; i < 1500 && _leftLength > 0 && !_ForceStop && websocket.State == WebSocketState.Open; i++)
                {
                    Thread.Sleep(40);
                    // A new buffer is made for each chunk, and the whole buffer is sent even when
                    // fewer bytes were read.
                    byte[] bytes = new byte[ConfigMy.CHUNCKED_SIZE];
                    long numBytesRead = 0;
                    if (_leftLength < ConfigMy.CHUNCKED_SIZE)
                    {
                        numBytesRead = _waveFileReader.Read(bytes, 0, Convert.ToInt32(_leftLength));
                    }
                    else
                    {
                        numBytesRead = _waveFileReader.Read(bytes, 0, ConfigMy.CHUNCKED_SIZE);
                    }
                    _fileStart += numBytesRead;
                    _leftLength -= numBytesRead;
                    sendContinueFrame(bytes);
                    // _ts counts 40 ms per chunk sent. AddDr2List, EndDr2List and the reopen
                    // decision all use this counter.
                    _ts = _ts.Add(TimeSpan.FromMilliseconds(40));
                    showProgress(voiceFileInfo_, _ts);
                    if (!Demo.Properties.Settings.Default.isRegistered)
                    {
                        // The trial stops at five minutes of sent audio by setting _ForceStop, so
                        // Websocket_Closed4Part does not open another session.
                        if (_ts.CompareTo(TimeSpan.FromMinutes(5)) > 0)
                        {
                            _ForceStop = true;
                            DataResult dr = new DataResult();
                            dr.Onebest = "-----------未注册版为您试转前5分钟---------";
                            showSpeech2TextPart(dr, voiceFileInfo_);
                            break;
                        }
                    }
                }
                //最后一帧
                sendLastFrame();
            }
            catch (Exception ep)
            {
                Console.WriteLine("SendAudioData4Part:" + ep.Message);
            }
        }

        /// <summary>
        /// The reader and its counters live in fields so that the next session resumes from where
        /// the previous one stopped. _fileStart counts bytes consumed and _leftLength the bytes
        /// still to send.
        /// </summary>
        private WaveFileReader _waveFileReader;
        private long _fileStart = 0;
        private long _leftLength = 0;
        private TimeSpan _ts = TimeSpan.Zero;
        /// <summary>
        /// _ts when the current session was opened; a session that closes without advancing it
        /// sent no audio and is not reopened.
        /// </summary>
        private TimeSpan _sessionTs = TimeSpan.Zero;
        /// <summary>
        /// 发送第一帧数据
        /// </summary>
        private void sendFirstFrame()
        {
            // Opening frame with status 0: the app id, the recognition settings and one chunk of
            // zero bytes as audio.
            if (websocket.State == WebSocketState.Closed)
            {
                throw new System.Exception("client connect closed!");
            }
            JObject frame = new JObject();
            JObject business = new JObject();
            JObject common = new JObject();
            JObject data = new JObject();

            //填充common
            var appId = ConfigMy.ocr_x_appid;
            // The card's app id, when present, replaces the ConfigMy default.
            if (_rechargeCard != null)
            {
                appId = AESUtil.AesDecrypt(_rechargeCard.appId, AESUtil.AESPW);
            }
            common.Add("app_id", appId);

            //填充business
            String language = "zh_cn";
            // English is detected by exact comparison with the English session string. Every other
            // choice, Cantonese included, is sent as zh_cn with a mandarin accent.
            if ("sub = iat, domain = iat, language = en_us, sample_rate = 16000, result_type = plain, result_encoding = gb2312".Equals(session_begin_params))
            {
                language = "en_us";
            }
            business.Add("language", language);//支持中英文
            business.Add("domain", "iat");
            business.Add("vad_eos", 10000);
            business.Add("accent", "mandarin");

            //填充data
            data.Add("status", 0);
            data.Add("format", "audio/L16;rate=16000");
            data.Add("encoding", "raw");
            data.Add("audio", Convert.ToBase64String(new byte[ConfigMy.CHUNCKED_SIZE]));

            frame.Add("common", common);
            frame.Add("business", business);
            frame.Add("data", data);
            websocket.Send(frame.ToString());
        }

        /// <summary>
        /// 继续发送数据
        /// </summary>
        /// <param name="bytes"></param>
        private void sendContinueFrame(byte[] bytes)
        {
            // Middle frame with status 1 carrying base64 audio. A null or empty buffer sends
            // nothing.
            if (websocket.State == WebSocketState.Closed)
            {
                throw new System.Exception("client connect closed!");
            }
            if (bytes == null)
            {
                return;
            }
            if (bytes.Length == 0)
            {
                return;
            }
            JObject frame = new JObject();
            JObject data = new JObject();
            data.Add("status", 1);
            data.Add("format", "audio/L16;rate=16000");
            data.Add("encoding", "raw");
            data.Add("audio", Convert.ToBase64String(bytes));
            frame.Add("data", data);
            websocket.Send(frame.ToString());
        }

        /// <summary>
        /// 发送最后一帧数据
        /// </summary>
        private void sendLastFrame()
        {
            // Closing frame with status 2 and empty audio, sent after one more 40 ms gap. The
            // service's reply with status 2 leads Websocket_MessageReceived4Part to close the
            // socket.
            if (websocket.State == WebSocketState.Closed)
            {
                throw new System.Exception("client connect closed!");
            }
            Thread.Sleep(40);
            JObject frame = new JObject();
            JObject data = new JObject();
            data.Add("status", 2);
            data.Add("audio", "");
            data.Add("format", "audio/L16;rate=16000");
            data.Add("encoding", "raw");
            frame.Add("data", data);
            websocket.Send(frame.ToString());
        }

        /// <summary>
        /// Each streaming session ends after at most 1500 chunks, so a close before _ts reaches the
        /// file's Len opens a new session. That session resumes from _leftLength and
        /// _waveFileReader, which live in fields for this reason. For example, a 3-minute file
        /// needs three sessions of 60 s of _ts each. Only the last close signals countdownEvent,
        /// which releases doS2TWebSocket. A session that sent no audio, such as a rejected
        /// handshake, a failed connection or one opened after the file ran out, also counts as the
        /// last, so the file ends instead of reconnecting for ever.
        /// </summary>
        private void Websocket_Closed4Part(object sender, EventArgs e)
        {
            if (_ts.CompareTo(voiceFileInfo_.Len) < 0 && _ts.CompareTo(_sessionTs) > 0)
            {
                doS2TWebSocket4Part();
            }
            else
            {
                try
                {
                    if (countdownEvent != null)
                    {
                        countdownEvent.Signal();
                    }
                    Console.WriteLine("Websocket_Closed" + e.ToString());
                }
                catch
                {

                }
            }
            // After a stop, the branch above has either reopened, which returns at once without a
            // socket so that this Signal releases doS2TWebSocket, or has already signalled; in
            // that case the second Signal throws, and the catch absorbs it.
            if (_ForceStop)
            {
                try
                {
                    if (countdownEvent != null)
                    {
                        countdownEvent.Signal();
                    }
                    Console.WriteLine("Websocket_Closed_ForceStop");
                }
                catch
                {

                }
            }
        }

        private void Websocket_MessageReceived4Part(object sender, MessageReceivedEventArgs e)
        {
            try
            {
                // Replies with a non-zero code are logged and otherwise ignored.
                var response = JsonConvert.DeserializeObject<ResponseData>(e.Message);

                if (response == null)
                {
                    return;
                }
                if (response.code != 0)
                {
                    Console.WriteLine("code=>" + response.code + " error=>" + response.message + " sid=" + response.sid);
                    return;
                }
                // A fresh decoder for each message, so toString returns only the text carried by
                // this reply.
                IFlyDecoder decoder = new IFlyDecoder();
                if (response.data != null)
                {
                    if (response.data.result != null)
                    {
                        Text _text = response.data.result.getText();
                        Console.WriteLine(_text.text);
                        try
                        {
                            decoder.decode(_text);
                            Console.WriteLine("中间识别结果 ==》" + decoder.toString());
                            DataResult dataResult = new DataResult();
                            dataResult.Onebest = decoder.toString();
                            // Each decoded piece is appended to the box and the transcript file,
                            // and stored with the current _ts as its end.
                            showSpeech2TextPart(dataResult, voiceFileInfo_);
                            AddDr2List(decoder.toString());
                        }
                        catch (Exception e1)
                        {
                            Console.WriteLine(e1.Message);
                        }
                    }
                    // Status 2 ends the session. Closing the socket raises Websocket_Closed4Part,
                    // which either opens the next session or releases the worker, and the last
                    // result's end time is set to the current _ts.
                    if (response.data.status == 2)
                    {
                        Console.WriteLine("session end ");
                        Console.WriteLine(System.DateTime.Now.ToShortTimeString() + "结束");
                        Console.WriteLine("最终识别结果 ==》" + decoder.toString());
                        Console.WriteLine("本次识别sid ==》" + response.sid);
                        decoder.discard();
                        websocket.Close();
                        EndDr2List();
                    }
                }
            }
            catch (Exception ep)
            {
                Console.WriteLine(ep.Message);
            }
        }

        private void AddDr2List(string text)
        {
            try
            {
                // A last entry with Ed above 0 is finished, so a new entry runs from its end to
                // the current _ts; otherwise the placeholder from Websocket_Opened4Part is filled.
                // For example, a placeholder with Bg 60000 takes the first text at _ts 62000, and
                // the next text at 64000 becomes a new entry from 62000 to 64000. An empty list is
                // left unchanged.
                if (_dataResults.Count > 0)
                {
                    DataResult lastDataResult = _dataResults.Last();
                    if (lastDataResult.Ed > 0)
                    {
                        DataResult dataResult = new DataResult();
                        dataResult.Onebest = text;
                        dataResult.Bg = lastDataResult.Ed;
                        dataResult.Ed = Convert.ToInt32(_ts.TotalMilliseconds);
                        _dataResults.Add(dataResult);
                    }
                    else
                    {
                        lastDataResult.Onebest = text;
                        lastDataResult.Ed = Convert.ToInt32(_ts.TotalMilliseconds);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        private void EndDr2List()
        {
            try
            {
                if (_dataResults.Count > 0)
                {
                    // Closes the last entry at the audio offset the session reached.
                    _dataResults.Last().Ed = Convert.ToInt32(_ts.TotalMilliseconds);
                }
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// 获取对象URL授权
        /// </summary>
        /// <returns></returns>
        private string getAuthUrl()
        {
            try
            {
                //对象URL
                var host = "wss://iat-api.xfyun.cn/v2/iat";
                // The ConfigMy keys are replaced by the card's keys, which are stored encrypted,
                // when a card is present.
                var apiSecret = ConfigMy.iat_api_secret;
                var api_key = ConfigMy.iat_api_key;

                if (_rechargeCard != null)
                {
                    apiSecret = AESUtil.AesDecrypt(_rechargeCard.secretKey, AESUtil.AESPW);
                    api_key = AESUtil.AesDecrypt(_rechargeCard.appKey, AESUtil.AESPW);
                }

                //对象URL
                var hostUrl = "iat-api.xfyun.cn";
                //截取当前系统当前时间的UTC时间
                String date = null, originStr, signature, authorization;
                DateTime dt = DateTime.Now;
                dt = dt.ToUniversalTime();
                // Format "r" gives the RFC 1123 UTC date. That same date is signed and also passed
                // in the query, so the two must match.
                date = dt.ToString("r");
                StringBuilder builder = new StringBuilder(200);
                // The signed text is the host line, the date line and the request line, joined by
                // newlines in exactly this order.
                builder.Append("host: ").Append("iat-api.xfyun.cn").Append("\n").
            Append("date: ").Append(date).Append("\n").
            Append("GET ").Append("/v2/iat").Append(" HTTP/1.1");

                //签名
                signature = DazzleUI2.Demo.ifly.util.EncryptUtil.CreateToken(builder.ToString(), apiSecret);
                //拼接 authorkey
                originStr = "api_key=\"" + api_key + "\", " + "algorithm=\"hmac-sha256\", " + "headers=\"host date request-line\", " + "signature=\"" + signature + "\"";
                // The authorization text is base64 of its UTF-8 bytes, then URL-escaped into the
                // query along with the date and the host.
                authorization = Convert.ToBase64String(Encoding.UTF8.GetBytes(originStr));
                return host + "?authorization=" + Uri.EscapeDataString(authorization) + "&date=" + Uri.EscapeDataString(date) + "&host=" + hostUrl;
            }
            catch (System.Exception e)
            {

            }
            // Any exception gives null, and the WebSocket is then constructed with a null URL.
            return null;
        }

        private void engineSysRBtn_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the sys engine uses the split and language choices, so they are enabled
                // only here.
                splitTypeCBox.IsEnabled = true;
                languageCBox.IsEnabled = true;
                splitTypeLabel.IsEnabled = true;
                languageLabel.IsEnabled = true;
                engineType = EngineType.sys;
            }
            catch
            {

            }
        }

        private void engineiFlyRBtn_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                splitTypeCBox.IsEnabled = false;
                languageCBox.IsEnabled = false;
                splitTypeLabel.IsEnabled = false;
                languageLabel.IsEnabled = false;
                engineType = EngineType.ifly;
                // The install path is looked up with the flag set to true, then with it set to
                // false.
                string path = AppTool.AppPath("讯飞输入法", true);
                if (path == null)
                {
                    path = AppTool.AppPath("讯飞输入法", false);
                }
                // When nothing is found, the user is told and a download page opens. enginePath is
                // still set to the empty result, so start2 refuses to run.
                if (string.IsNullOrWhiteSpace(path))
                {
                    MessageBox.Show("未检测到您电脑上的讯飞输入法，请先安装");
                    System.Diagnostics.Process.Start("https://srf.xunfei.cn/");
                }
                enginePath = path;
            }
            catch
            {

            }
        }

        private void engineSogouRBtn_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                splitTypeCBox.IsEnabled = false;
                languageCBox.IsEnabled = false;
                splitTypeLabel.IsEnabled = false;
                languageLabel.IsEnabled = false;
                engineType = EngineType.sogou;
                // Two product names are tried, each with both flag values, and the first non-null
                // path wins.
                string path = AppTool.AppPath("搜狗拼音输入法", true);
                if (path == null)
                {
                    path = AppTool.AppPath("搜狗拼音输入法", false);
                }
                if (path == null)
                {
                    path = AppTool.AppPath("搜狗输入法", true);
                }
                if (path == null)
                {
                    path = AppTool.AppPath("搜狗输入法", false);
                }
                if (string.IsNullOrWhiteSpace(path))
                {
                    MessageBox.Show("未检测到您电脑上的搜狗输入法，请先安装");
                    System.Diagnostics.Process.Start("https://shurufa.sogou.com/");
                }

                enginePath = path;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Starts as ifly; Remember normally overrides it from the saved index.
        /// </summary>
        private EngineType engineType = EngineType.ifly;
        private void splitTypeCBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var item = e.AddedItems[0];
                // Selected items are matched against the Chinese labels. A Cantonese model refuses
                // Intelligence and keeps the previous splitType.
                if ("智能断句".Equals(item))
                {
                    if ("16k_ca".Equals(engineModelType_))
                    {
                        MessageBox.Show("粤语暂不支持智能断句");
                        return;
                    }
                    splitType = SplitType.Intelligence;
                }
                else if ("间隔断句".Equals(item))
                {
                    splitType = SplitType.Timer;
                }
                else if ("流式".Equals(item))
                {
                    splitType = SplitType.Stream;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Install path found by the engine handlers. start2 needs it to be non-blank for the ifly
        /// and sogou engines.
        /// </summary>
        private string enginePath;
        private void languageCBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Uses the same literals as the radio-button handlers, because other methods
                // compare session_begin_params against them.
                var item = e.AddedItems[0];
                if ("普通话".Equals(item))
                {
                    session_begin_params = "sub = iat, domain = iat, language = zh_cn, accent = mandarin, sample_rate = 16000, result_type = plain, result_encoding = gb2312";
                    engineModelType_ = "16k_zh";
                }
                else if ("粤语".Equals(item))
                {
                    if (splitType == SplitType.Intelligence)
                    {
                        MessageBox.Show("粤语暂不支持智能断句");
                    }
                    session_begin_params = "sub = iat, domain = iat, language = zh_cn, accent = cantonese, sample_rate = 16000, result_type = plain, result_encoding = gb2312";
                    engineModelType_ = "16k_ca";
                }
                else if ("英语".Equals(item))
                {
                    session_begin_params = "sub = iat, domain = iat, language = en_us, sample_rate = 16000, result_type = plain, result_encoding = gb2312";
                    engineModelType_ = "16k_en";
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Intelligence uses WebSocket sessions, Timer uses fixed segments through the native call,
        /// and Stream uses HTTP chunks; all three apply only to the sys engine.
        /// </summary>
        private enum SplitType
        {
            Intelligence, Timer, Stream
        }

        /// <summary>
        /// sys is handled by start and forSpeech2Text; ifly and sogou by start2 and MediaPlayer
        /// playback.
        /// </summary>
        private enum EngineType
        {
            sys, ifly, sogou
        }
    }
}
