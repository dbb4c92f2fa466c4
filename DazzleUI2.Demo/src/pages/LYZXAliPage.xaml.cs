/*
 * Lets the user pick up to ten media files, prepares them with FFmpegUtil, uploads them to OSS,
 * starts recognition tasks for the chosen model and saves each transcript. translateBtn_Click runs
 * the licence checks on the UI thread, then starts forTranslate in the background. forTranslate
 * takes every file through ChangeFile, upload, sendFile and getResult, in that order, handing
 * results on through fields of VoiceFileInfo. The int _status and the two time spans are shared
 * with a 100 ms DispatcherTimer that redraws the progress bar. The list and the model choice are
 * written to lyzxAli.json on the main window's close message and read back in the constructor.
 */
using DazzleUI2.Demo.config;
using DazzleUI2.Demo.log;
using DazzleUI2.Demo.Model;
using DazzleUI2.Demo.Properties;
using DazzleUI2.Demo.util;
using DazzleUI2.Demo.window;
using MyTask.baidu;
using Newtonsoft.Json;
using sing_broadcast;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using UIShell.WpfShellPlugin;
using WpfSplit;


namespace DazzleUI2.Demo.pages
{
    /// <summary>
    /// LYZXAliPage.xaml 的交互逻辑
    /// </summary>
    public partial class LYZXAliPage : Page
    {
        /// <summary>
        /// Selects the recognition back end. Every stage compares it against literal model names,
        /// so a value set by a radio handler must match one of those literals exactly. It starts as
        /// the multi-domain name until Remember overrides it.
        /// </summary>
        private string appKeyAli = "nls-service-multi-domain";
        /// <summary>
        /// Files of the current batch, bound to dataGrid. chooseFileBtn_Click refills it, the
        /// worker thread changes its items during a run, and OnMainWindowClosedAli saves it.
        /// </summary>
        List<VoiceFileInfo> _li = new List<VoiceFileInfo>();
        /// <summary>
        /// A new timer is created for each run in translateBtn_Click. Any stage that fails, and the
        /// finished state, stops it and sets it to null, so every use checks for null first.
        /// </summary>
        private DispatcherTimer dispatcherTimer;
        /// <summary>
        /// Tick counter that runs from 1 to 8 and is reset at 9. It is used both to count whole
        /// seconds and to slide the progress image.
        /// </summary>
        private int times = 0;
        /// <summary>
        /// _needTS is the estimated run time (total length divided by six), and _PassedTS is the
        /// elapsed time counted by ShowProgress.
        /// </summary>
        TimeSpan _needTS = new TimeSpan(0);
        TimeSpan _PassedTS = new TimeSpan(0);
        
        public LYZXAliPage()
        {
            InitializeComponent();
            // Subscribes OnMainWindowClosedAli to the "MainWindowClosedAli" message so the batch
            // is written to disk when the main window closes.
            Messenger.Default.Register<int>(1, new Action<int>(OnMainWindowClosedAli), "MainWindowClosedAli");

            // Must run after InitializeComponent, because it sets the radio buttons and dataGrid.
            Remember();

        }

        /// <summary>
        /// Saves the model choice as an index together with a copy of the list. Index 3 is written
        /// for the name set by shurufa16khzBtn, and 1 for the multi-domain name, which both
        /// multiDomainBtn and telephone8khzBtn set. Index 0 covers enBtn's name and any unmatched
        /// value such as the Baidu one, and index 2 is never written. Errors are swallowed.
        /// </summary>
        private void OnMainWindowClosedAli(int obj)
        {
            try
            {
                // An empty list writes nothing, so the previous lyzxAli.json stays and is restored
                // next time.
                if (_li == null || _li.Count < 1)
                {
                    return;
                }
                RememberModel rm = new RememberModel();
                rm.index = 0;
                if ("通用中文识别模型".Equals(appKeyAli))
                {
                    rm.index = 0;
                }
                else if ("通用英文识别模型".Equals(appKeyAli))
                {
                    rm.index = 3;
                }
                else if ("nls-service-multi-domain".Equals(appKeyAli))
                {
                    rm.index = 1;
                }

                // Serializes a separate list object rather than the live _li.
                List<VoiceFileInfo> li = new List<VoiceFileInfo>();
                li.AddRange(_li);
                rm.li = li;
                string js = JsonConvert.SerializeObject(rm);
                JsonFileHelper.Write(AppDomain.CurrentDomain.BaseDirectory + "lyzxAli.json", js);
            }
            catch
            { }
        }
        /// <summary>
        /// Reads lyzxAli.json back and maps index 0 to enBtn, 1 to multiDomainBtn, 2 to
        /// telephone8khzBtn and 3 to shurufa16khzBtn. Each handler is also called directly so
        /// appKeyAli matches the restored button. When deserialization yields null, index 0 is
        /// still applied and the method returns before touching the list. A null li throws inside
        /// the try and is swallowed.
        /// </summary>
        private void Remember()
        {
            try
            {
                string con = util.JsonFileHelper.Read(AppDomain.CurrentDomain.BaseDirectory + "lyzxAli.json");
                RememberModel rm = Newtonsoft.Json.JsonConvert.DeserializeObject<RememberModel>(con);
                int index = 0;

                if (rm != null)
                {
                    index = rm.index;
                }


                // An index outside 0–3 matches no case, so the buttons and appKeyAli keep their
                // defaults.
                switch (index)
                {
                    case 0:
                        enBtn.IsChecked = true;
                        enBtn_Checked(null, null);
                        break;
                    case 1:
                        multiDomainBtn.IsChecked = true;
                        multiDomainBtn_Checked(null, null);
                        break;

                    case 2:
                        telephone8khzBtn.IsChecked = true;
                        telephone8khzBtn_Checked(null, null);
                        break;

                    case 3:
                        shurufa16khzBtn.IsChecked = true;
                        shurufa16khzBtn_Checked(null, null);
                        break;
                }

                if (rm == null)
                {
                    return;
                }
                // Items are appended to _li rather than replacing it, so the grid stays bound to
                // the same list instance.
                foreach (VoiceFileInfo item in rm.li)
                {
                    _li.Add(item);
                }
                // Setting ItemsSource to null first forces the DataGrid to rebuild its rows,
                // because a plain List raises no change notifications.
                dataGrid.ItemsSource = null;
                dataGrid.ItemsSource = _li;

            }
            catch
            { }

        }
        /// <summary>
        /// The radio handlers only set appKeyAli; the stages read it later.
        /// </summary>
        private void enBtn_Checked(object sender, RoutedEventArgs e)
        {
            appKeyAli = "通用中文识别模型";
        }
        private void shurufa16khzBtn_Checked(object sender, RoutedEventArgs e)
        {
            appKeyAli = "通用英文识别模型";
        }
        private void multiDomainBtn_Checked(object sender, RoutedEventArgs e)
        {
            appKeyAli = "nls-service-multi-domain";
        }
        /// <summary>
        /// Sets the same multi-domain name as multiDomainBtn, so this button also takes the
        /// hour-splitting path in upload.
        /// </summary>
        private void telephone8khzBtn_Checked(object sender, RoutedEventArgs e)
        {
            appKeyAli = "nls-service-multi-domain";
        }
        /// <summary>
        /// Runs the guard checks, locks the controls, starts the progress timer and runs
        /// forTranslate off the UI thread. All UI work from that thread goes back through
        /// Dispatcher.BeginInvoke.
        /// </summary>
        private void translateBtn_Click(object sender, RoutedEventArgs e)
        {
            #region check
            if (_li.Count < 1)
            {
                MessageBox.Show("请选择需要转写的文件");
                return;
            }
            // Unregistered copies may process one file per run and at most seven runs. s2tNum
            // counts finished runs, so a value above 6 empties the list and offers registration.
            if (!Settings.Default.isRegistered && _li.Count() > 1)
            {
                MessageBox.Show("未注册版一次只能选择一个文件");
                return;
            }
            if (!Settings.Default.isRegistered && Settings.Default.s2tNum > 6)
            {
                _li.Clear();
                MessageBoxResult result = MessageBox.Show("未注册版最多只能试用7次", "请先注册", MessageBoxButton.OKCancel);
                if (result.Equals(MessageBoxResult.OK))
                {
                    (Window.GetWindow(this) as MainWindow).Register();
                }
                return;
            }
            // Registered copies need the Version setting to equal the premium name; otherwise the
            // VIP dialog opens modally and the run is cancelled.
            if (Settings.Default.isRegistered && !"高级版".Equals(Settings.Default.Version))
            {
                MessageBox.Show("录音转写2为高级版功能");
                OpenVipWindow re = new OpenVipWindow();
                re.ShowDialog();
                return;
            }

            if (Settings.Default.isRegistered)
            {
                // Asks the server for the account's current status by register code. The reply is
                // searched for marker words, and a reply without "success" ends the run.
                string user = Util.OperateHttpWeb.Verification(Settings.Default.RegisterCode);
                if (user.IndexOf("success") == -1)
                {
                    MessageBox.Show("您已经退出登录，请重新注册");
                    return;
                }
                // These checks use IndexOf > 0, so a marker counts only when it follows at least
                // one character of the reply.
                if (user.IndexOf("S2T在线") > 0)
                {
                    MessageBox.Show("在线版只能使用在线转写功能");
                    return;
                }
                if (user.IndexOf("免费版") > 0 || user.IndexOf("游客") > 0)
                {
                    MessageBox.Show("该功能需要开通高级版会员");
                    OpenVipWindow re = new OpenVipWindow();
                    re.ShowDialog();
                    return;
                }
                if (user.IndexOf("基础版") > 0)
                {
                    MessageBox.Show("该功能需要开通高级版会员");
                    OpenVipWindow re = new OpenVipWindow();
                    re.ShowDialog();
                    return;
                }
            }
            // Only the first file is checked for an existing result document, and answering No
            // cancels the whole batch.
            if (isExist())
            {
                MessageBoxResult result = MessageBox.Show("已存在该文件的识别结果，是否重新识别?", "是否重新识别", MessageBoxButton.YesNo);
                if (MessageBoxResult.No.Equals(result))
                {
                    return;
                }
            }
            #endregion
            // ResamplerOne and upload write under "temp", relative to the current directory.
            if (!System.IO.Directory.Exists("temp"))
            {
                System.IO.Directory.CreateDirectory("temp");
            }
            chooseFileBtn.IsEnabled = false;
            translateBtn.IsEnabled = false;
            // The worker reads appKeyAli at every stage, so the model can't change during a run.
            megrid.IsEnabled = false;
            msgTb.Visibility = Visibility.Visible;
            msgTb.Text = "...";

            progressGrid.Visibility = Visibility.Visible;
            // A 100 ms interval gives ten ticks a second, and ShowProgress adds one second of
            // elapsed time every nine ticks.
            dispatcherTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Render);
            dispatcherTimer.Tick += ShowProgress;
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            dispatcherTimer.IsEnabled = true;
            dispatcherTimer.Start();
            // Action.BeginInvoke runs the lambda on a thread-pool thread, and nothing waits for
            // it.
            new Action(() =>
            {
                try
                {
                    // The stages catch their own errors and report them through msgTb, so this
                    // catch sees only exceptions raised outside those handlers.
                    forTranslate();
                }
                catch (Exception ex)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        dispatcherTimer.Stop();
                        dispatcherTimer = null;
                        MessageBox.Show("出错了。" + ex.Message);

                    }), DispatcherPriority.SystemIdle);
                }
                // Queued at SystemIdle after any error message. It re-enables the controls and
                // counts the run in s2tNum whether or not forTranslate succeeded.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    chooseFileBtn.IsEnabled = true;
                    translateBtn.IsEnabled = true;
                    megrid.IsEnabled = true;

                    Settings.Default.s2tNum += 1;
                    Settings.Default.Save();

                }), DispatcherPriority.SystemIdle);
            }).BeginInvoke(null, null);
        }
        /// <summary>
        /// Builds the result path for the first file. With ConfigMy's Myself flag set, the
        /// directory is replaced by the configured folder, and Substring keeps the leading
        /// backslash. Example: "D:\a\b.mp3" with folder "E:\out" checks "E:\out\b.mp3" plus the
        /// result-document suffix. translateBtn_Click returns before calling this on an empty list.
        /// </summary>
        private bool isExist()
        {
            string path = _li.ElementAt(0).Path;
            if (ConfigMy.GetSettings().Myself)
            {
                path = ConfigMy.GetSettings().Path + path.Substring(path.LastIndexOf("\\"));
            }
            if (File.Exists(path + "-文稿-转写结果.doc"))
            {
                return true; ;
            }
            return false;
        }
        /// <summary>
        /// Holds an S2TStatus value as an int. The worker thread writes it, and the timer reads it
        /// to decide what the progress view draws.
        /// </summary>
        int _status = (int)S2TStatus.LoadingFile;
        /// <summary>
        /// Timer tick on the UI thread. One second is added per nine ticks, about 0.9 s of timer
        /// time, and only while files are loaded or being transcribed, so conversion and upload are
        /// not counted.
        /// </summary>
        private void ShowProgress(object sender, EventArgs e)
        {
            times++;
            if (times >= 9)
            {
                times = 0;
                if (_status == (int)S2TStatus.Loaded || _status == (int)S2TStatus.S2Ting)
                {
                    _PassedTS = _PassedTS.Add(TimeSpan.FromSeconds(1));
                }

            }
            // Drawing is queued at SystemIdle rather than done in the tick, so the times field is
            // read when the queued call runs.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                DoShowProgress(times);
            }), DispatcherPriority.SystemIdle);
        }
        /// <summary>
        /// Builds the status text and sizes the two bar images for _status inside a 600 px band
        /// with 24 px insets. The text gains an over-time warning once _PassedTS exceeds _needTS.
        /// </summary>
        private void DoShowProgress(int times)
        {
            string over = "";
            if (_needTS.CompareTo(_PassedTS) < 0)
            {
                over = "，超时，建议重转";
            }
            string s2T = string.Format("转写预计需要时间：{0}  已经转写时间：{1}{2}", _needTS.ToString("hh\\:mm\\:ss"), _PassedTS.ToString("hh\\:mm\\:ss"), over);

            #region 处理进度条图像
            double withI = 600;//only for  now
            // Each stage fills one more third of the bar. Example for ChangeFile: the background
            // starts at 200 px and is 352 px wide, and the filled image is 152 px. S2Ting and
            // S2Ted give the filled image the full 552 px.
            switch ((S2TStatus)_status)
            {
                case S2TStatus.Init:
                    {
                        progressBgImg.Margin = new Thickness(24, 0, 0, 0);
                        progressBgImg.Width = withI - 48;
                        progressImg.Width = 0;
                        num1Img.Source = new BitmapImage(new Uri("/Skin/num/gray1.jpg", UriKind.Relative));
                        num2Img.Source = new BitmapImage(new Uri("/Skin/num/gray2.jpg", UriKind.Relative));
                        num3Img.Source = new BitmapImage(new Uri("/Skin/num/gray3.jpg", UriKind.Relative));
                        num4Img.Source = new BitmapImage(new Uri("/Skin/num/gray4.jpg", UriKind.Relative));
                        break;
                    }
                case S2TStatus.ChangeFile:
                    {
                        // During conversion and loading the text leaves out the elapsed time,
                        // which ShowProgress does not count in those stages.
                        s2T = string.Format("转写预计需要时间：{0}  正在将文件转为合适的格式，如耗时较长，可手工处理", _needTS.ToString("hh\\:mm\\:ss"));

                        progressBgImg.Margin = new Thickness(withI / 3, 0, 0, 0);
                        progressBgImg.Width = withI / 3 * 2 - 48;
                        progressImg.Width = withI / 3 - 48;
                        num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));//only for  now
                        break;

                    }
                case S2TStatus.LoadingFile:
                    {
                        s2T = string.Format("转写预计需要时间：{0}  正在加载文件", _needTS.ToString("hh\\:mm\\:ss"));

                        progressBgImg.Margin = new Thickness(withI / 3, 0, 0, 0);
                        progressBgImg.Width = withI / 3 * 2 - 48;
                        progressImg.Width = withI / 3 - 48;
                        num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));//only for  now
                        break;

                    }
                case S2TStatus.Loaded:
                    {
                        progressBgImg.Margin = new Thickness(withI / 3, 0, 0, 0);
                        progressBgImg.Width = withI / 3 * 2 - 48;
                        progressImg.Width = withI / 3 - 48;
                        num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                        num2Img.Source = new BitmapImage(new Uri("/Skin/num/blue2.jpg", UriKind.Relative));
                        break;
                    }
                case S2TStatus.S2Ting:
                    {
                        progressBgImg.Width = 0;
                        progressImg.Width = withI - 48;
                        num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                        num2Img.Source = new BitmapImage(new Uri("/Skin/num/blue2.jpg", UriKind.Relative));
                        num3Img.Source = new BitmapImage(new Uri("/Skin/num/blue3.jpg", UriKind.Relative));

                        break;
                    }
                case S2TStatus.S2Ted:
                    {
                        progressBgImg.Width = 0;
                        progressImg.Width = withI - 48;
                        num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                        num2Img.Source = new BitmapImage(new Uri("/Skin/num/blue2.jpg", UriKind.Relative));
                        num3Img.Source = new BitmapImage(new Uri("/Skin/num/blue3.jpg", UriKind.Relative));
                        num4Img.Source = new BitmapImage(new Uri("/Skin/num/blue4.jpg", UriKind.Relative));

                        // Reaching S2Ted stops the timer here, so this is the last redraw. The
                        // final text shows the elapsed span in the "c" format.
                        if (dispatcherTimer != null)
                        {
                            dispatcherTimer.Stop();
                            dispatcherTimer = null;
                        }

                        s2T = string.Format("转写完成  实际转写时间：{0}", _PassedTS.ToString("c"));
                        break;
                    }
            }
            msgTb.Text = s2T;
            #endregion
            // Slides the filled image by times × 3 px, from 24 to 48 px, as a moving effect
            // between whole seconds.
            progressImg.Margin = new Thickness(24 + times * 3, 0, 0, 0);//only for  now

        }
        /// <summary>
        /// Runs on the worker thread. Each stage handles every file before the next stage begins,
        /// and the first false return ends the batch with _status left at that stage. Failures
        /// caught inside the stages have already updated msgTb and stopped the timer.
        /// </summary>
        private void forTranslate()
        {
            _status = (int)S2TStatus.ChangeFile;
            // A file over five hours only gets its Status set before ChangeFile returns false.
            for (int i = 0; i < _li.Count; i++)
            {
                if (!(ChangeFile(_li.ElementAt(i))))
                {
                    return;
                }
            }
            _status = (int)S2TStatus.LoadingFile;
            for (int i = 0; i < _li.Count; i++)
            {
                if (!(upload(_li.ElementAt(i))))
                {
                    return;
                }
            }
            // Rebinds the grid so the Status set by upload shows; this is queued to the UI thread
            // because the grid belongs to it.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                dataGrid.ItemsSource = null;
                dataGrid.ItemsSource = _li;

            }), DispatcherPriority.SystemIdle);
            _status = (int)S2TStatus.Loaded;
            for (int i = 0; i < _li.Count; i++)
            {
                if (!(sendFile(_li.ElementAt(i))))
                {
                    return;
                }
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                dataGrid.ItemsSource = null;
                dataGrid.ItemsSource = _li;

            }), DispatcherPriority.SystemIdle);
            // getResult returns false for a file with no Taskid without writing msgTb; it stops the
            // timer, so the batch ends with the progress view left at this stage.
            _status = (int)S2TStatus.S2Ting;
            for (int i = 0; i < _li.Count; i++)
            {
                if (!(getResult(_li.ElementAt(i))))
                {
                    return;
                }
            }
            // OSS objects are deleted only after every file has a transcript, so a stopped batch
            // leaves them in place.
            for (int i = 0; i < _li.Count; i++)
            {
                deleteOss(_li.ElementAt(i));
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                dataGrid.ItemsSource = null;
                dataGrid.ItemsSource = _li;

            }), DispatcherPriority.SystemIdle);
            // Set last, after the grid refresh is queued. The next timer tick draws the finished
            // state and stops the timer.
            _status = (int)S2TStatus.S2Ted;
        }
        /// <summary>
        /// ossid holds one object name, or several joined by ';' (one per hour piece). An exception
        /// stops the remaining deletions and is only written to the console.
        /// </summary>
        private void deleteOss(VoiceFileInfo voiceFileInfo)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(voiceFileInfo.ossid))
                {
                    return;
                }

                var objectNames = voiceFileInfo.ossid.Split(';');
                foreach (string ossid in objectNames)
                {
                    Aliyun.OSS.Samples.DeleteObjectsSample.DeleteObject(ossid);
                }
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Console.Write(ex.Message);

                }), DispatcherPriority.SystemIdle);
            }
        }
        /// <summary>
        /// Points tempPath at audio the recognizers accept: a source that is already 16 kHz, 16-bit
        /// mono WAV is used as is, and anything else goes through ResamplerOne. The 8 kHz test
        /// applies only when appKeyAli holds the telephone name.
        /// </summary>
        private bool ChangeFile(VoiceFileInfo voiceFileInfo)
        {
            try
            {
                if (voiceFileInfo.Len.CompareTo(TimeSpan.FromHours(5)) > 0)
                {
                    voiceFileInfo.Status = "超过5小时";
                    return false;
                }
                if ("nls-service-telephone8khz".Equals(appKeyAli))
                {
                    if (!FFmpegUtil.IsWaveFormat(voiceFileInfo.Path, 8000, 16, 1))
                    {
                        ResamplerOne(voiceFileInfo, 8000);
                    }
                }
                else
                {
                    if (!FFmpegUtil.IsWaveFormat(voiceFileInfo.Path, 16000, 16, 1))
                    {
                        ResamplerOne(voiceFileInfo, 16000);
                    }
                }
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (dispatcherTimer != null)
                    {
                        dispatcherTimer.Stop();
                        dispatcherTimer = null;
                    }
                    msgTb.Text = "出错了：" + voiceFileInfo.Name + ex.Message;

                }), DispatcherPriority.SystemIdle);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Fetches the transcript for each task id with the call that matches appKeyAli, saves it
        /// and logs the file. A missing Taskid, as left by sendFile when ossid was empty, stops the
        /// timer and the batch without a message.
        /// </summary>
        private bool getResult(VoiceFileInfo voiceFileInfo)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(voiceFileInfo.Taskid))
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (dispatcherTimer != null)
                        {
                            dispatcherTimer.Stop();
                            dispatcherTimer = null;
                        }
                    }), DispatcherPriority.SystemIdle);
                    return false;
                }
                List<DataResult> li = new List<DataResult>();
                if ("通用中文识别模型".Equals(appKeyAli) || "通用英文识别模型".Equals(appKeyAli))
                {
                    li.AddRange(Aliyun.OSS.Samples.PutObjectSample.getResultDorbeMex(voiceFileInfo.Taskid));
                }
                else if ("nls-service-multi-domain".Equals(appKeyAli))
                {
                    // Task ids are in upload order, one per hour piece, and each call gets the
                    // piece's index i along with its id.
                    string[] taskids = voiceFileInfo.Taskid.Split(';');
                    for (int i = 0; i < taskids.Length; i++)
                    {
                        string taskid = taskids[i];
                        li.AddRange(Aliyun.OSS.Samples.PutObjectSample.getResult(taskid, i));
                    }
                }
                else if ("baidu_audio_file".Equals(appKeyAli))
                {
                    li.AddRange(Aliyun.OSS.Samples.PutObjectSample.getResultBaidu(voiceFileInfo));
                }
                // Unregistered runs get a closing line placed at the trimmed length in
                // milliseconds. With Len set to five minutes by upload, both Bg and Ed are 300000.
                if (!Settings.Default.isRegistered)
                {
                    DataResult dr = new DataResult();
                    dr.Bg = (int)voiceFileInfo.Len.TotalMilliseconds;
                    dr.Ed = (int)voiceFileInfo.Len.TotalMilliseconds;
                    dr.Onebest = "-----------未注册版为您试转前5分钟---------";
                    li.Add(dr);
                }

                // Segments from all pieces are saved in one call, in the order they were added.
                UIShell.WpfShellPlugin.OperateSaveFile.saveResult(voiceFileInfo.Path, li, "LFASR_STANDARD_RECORDED_AUDIO");
                voiceFileInfo.Status = "转写完成";
                voiceFileInfo.type = "录音转写2";
                // operateTime, type and Status are set before logging so that the serialized
                // record carries them.
                voiceFileInfo.operateTime = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                OperateSaveFile.saveLog(voiceFileInfo);
                string voice = JsonConvert.SerializeObject(voiceFileInfo);
                OperateSaveFile.saveLog(Settings.Default.RegisterCode + "-" + DateTime.Now.ToString() + "-ali" + voice);
                AlibabaLog.PutData(AlibabaLog.Lyzx2, voice, "s2t");
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (dispatcherTimer != null)
                    {
                        dispatcherTimer.Stop();
                        dispatcherTimer = null;
                    }
                    msgTb.Text = "出错了：" + voiceFileInfo.Name + ex.Message;
                }), DispatcherPriority.SystemIdle);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Creates recognition tasks from presigned OSS URLs and stores the returned ids in Taskid,
        /// joined by ';' when there are several pieces. An empty ossid returns true with no task,
        /// and getResult later treats that as the end of the batch.
        /// </summary>
        private bool sendFile(VoiceFileInfo voiceFileInfo)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(voiceFileInfo.ossid))
                {
                    return true;
                }
                string userid = Settings.Default.RegisterCode;
                if ("通用中文识别模型".Equals(appKeyAli) || "通用英文识别模型".Equals(appKeyAli))
                {
                    Uri url = Aliyun.OSS.Samples.PutObjectSample.PresignedUri(voiceFileInfo.ossid);
                    // This path sends one task for the whole object and passes its length in whole
                    // seconds.
                    string taskid = Aliyun.OSS.Samples.PutObjectSample.sendFileDorbeMex(appKeyAli, url.AbsoluteUri, (int)voiceFileInfo.Len.TotalSeconds);
                    voiceFileInfo.Taskid = taskid;
                }
                else if ("nls-service-multi-domain".Equals(appKeyAli))
                {
                    var objectNames = voiceFileInfo.ossid.Split(';');
                    List<string> taskids = new List<string>();
                    foreach (string ossid in objectNames)
                    {
                        Uri url = Aliyun.OSS.Samples.PutObjectSample.PresignedUri(ossid);
                        string taskid = Aliyun.OSS.Samples.PutObjectSample.sendFile(appKeyAli, url.AbsoluteUri, userid);
                        taskids.Add(taskid);
                    }
                    voiceFileInfo.Taskid = string.Join(";", taskids.ToArray());

                }
                else if ("baidu_audio_file".Equals(appKeyAli))
                {
                    // The Baidu path also passes the VoiceFileInfo itself with each task.
                    var objectNames = voiceFileInfo.ossid.Split(';');
                    List<string> taskids = new List<string>();
                    foreach (string ossid in objectNames)
                    {
                        Uri url = Aliyun.OSS.Samples.PutObjectSample.PresignedUri(ossid);
                        string taskid = MyTask.baidu.AudioFileTranslate.createTask(userid, url.AbsoluteUri, voiceFileInfo);
                        taskids.Add(taskid);
                    }
                    voiceFileInfo.Taskid = string.Join(";", taskids.ToArray());

                }
                voiceFileInfo.Status = "转写中";
                string voice = JsonConvert.SerializeObject(voiceFileInfo);
                OperateSaveFile.saveLog(Settings.Default.RegisterCode + "-" + DateTime.Now.ToString() + "-ali" + voice);
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (dispatcherTimer != null)
                    {
                        dispatcherTimer.Stop();
                        dispatcherTimer = null;
                    }

                    msgTb.Text = "出错了：" + voiceFileInfo.Name + ex.Message;
                }), DispatcherPriority.SystemIdle);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Chooses the file that upload will send. An MP3 path (three spellings of the extension
        /// are checked) whose tempPath passes the format check is used directly. Otherwise the
        /// source is converted with FFmpegUtil.Convert into temp under the name without its
        /// extension plus "temp.mp3". A name without a dot makes Substring throw, and ChangeFile
        /// reports it.
        /// </summary>
        private string ResamplerOne(VoiceFileInfo vfi, int rate)
        {

            if (vfi.Path.EndsWith(".mp3") || vfi.Path.EndsWith(".MP3") || vfi.Path.EndsWith(".Mp3"))
            {
                if (FFmpegUtil.IsWaveFormat(vfi.tempPath, rate, 16, 1))
                {
                    vfi.tempPath = vfi.Path;
                    return vfi.tempPath;
                }
            }
            vfi.tempPath = string.Format("temp\\{0}temp.mp3", vfi.Name.Substring(0, vfi.Name.LastIndexOf('.')));
            FFmpegUtil.Convert(vfi.Path, vfi.tempPath, 16000, 16, 1, false);
            return vfi.tempPath;
        }
        /// <summary>
        /// Sends tempPath to OSS and stores the object name or names in ossid. The single-object
        /// models upload one file, trimmed to five minutes for unregistered copies. The
        /// multi-domain model cuts the audio into pieces of at most one hour and uploads each
        /// piece.
        /// </summary>
        private bool upload(VoiceFileInfo voiceFileInfo)
        {
            try
            {
                if ("通用中文识别模型".Equals(appKeyAli) || "通用英文识别模型".Equals(appKeyAli) || "baidu_audio_file".Equals(appKeyAli))
                {
                    if (!Settings.Default.isRegistered)
                    {
                        if (voiceFileInfo.Len.CompareTo(TimeSpan.FromMinutes(5)) > 0)
                        {
                            TimeSpan ed = TimeSpan.FromMinutes(5);
                            // The trim always goes to "temp\0-0-0.mp3". Len is set to five minutes
                            // so that sendFile and getResult use the trimmed length.
                            string before = string.Format("temp\\{0}-{1}-{2}.mp3", 0, 0, 0);
                            FFmpegUtil.GetSegment(voiceFileInfo.tempPath, before, TimeSpan.Zero, ed, true);

                            voiceFileInfo.ossid = Aliyun.OSS.Samples.PutObjectSample.PutObjectWithHeader(before, null);
                            voiceFileInfo.Len = TimeSpan.FromMinutes(5);
                        }
                        else
                        {
                            voiceFileInfo.ossid = Aliyun.OSS.Samples.PutObjectSample.PutObjectWithHeader(voiceFileInfo.tempPath, null);
                        }
                    }
                    else
                    {
                        voiceFileInfo.ossid = Aliyun.OSS.Samples.PutObjectSample.PutObjectWithHeader(voiceFileInfo.tempPath, null);
                    }
                }
                else if ("nls-service-multi-domain".Equals(appKeyAli))
                {
                    // Counts pieces as whole hours plus one for any remainder; this local times
                    // hides the timer field. Example: 2 h 10 min gives 3 pieces (0–60, 60–120 and
                    // 120–130 min), written as temp\0-0-0.mp3, temp\1-0-0.mp3 and temp\2-0-0.mp3.
                    // A length under one second gives no pieces and an empty ossid.
                    int times = voiceFileInfo.Len.Hours;
                    if (voiceFileInfo.Len.Minutes > 0 || voiceFileInfo.Len.Seconds > 0)
                    {
                        times++;
                    }
                    List<string> objectNames = new List<string>();
                    for (int i = 1; i < times + 1; i++)
                    {
                        TimeSpan st = TimeSpan.FromMinutes(60 * (i - 1));
                        TimeSpan ed = TimeSpan.FromMinutes(60 * i);
                        if (ed.CompareTo(voiceFileInfo.Len) > 0)
                        {
                            ed = voiceFileInfo.Len;
                        }
                        // For unregistered copies the first piece is cut at five minutes and Len
                        // is shortened to match.
                        if (!Settings.Default.isRegistered)
                        {
                            if (ed.CompareTo(TimeSpan.FromMinutes(5)) > 0)
                            {
                                ed = TimeSpan.FromMinutes(5);
                                voiceFileInfo.Len = TimeSpan.FromMinutes(5);
                            }
                        }
                        string before = string.Format("temp\\{0}-{1}-{2}.mp3", st.Hours, st.Minutes, st.Seconds);
                        FFmpegUtil.GetSegment(voiceFileInfo.tempPath, before, st, ed, true);
                        string objectName = Aliyun.OSS.Samples.PutObjectSample.PutObjectWithHeader(before, null);
                        objectNames.Add(objectName);
                        // Unregistered users get only the first five minutes, so no piece follows that cut.
                        if (!Settings.Default.isRegistered && ed.CompareTo(TimeSpan.FromMinutes(5)) >= 0)
                        {
                            break;
                        }
                    }
                    voiceFileInfo.ossid = string.Join(";", objectNames.ToArray());

                }
                // Status is set only after every piece has been uploaded, and the grid shows it
                // after forTranslate's next rebind.
                voiceFileInfo.Status = "加载完成";
                string voice = JsonConvert.SerializeObject(voiceFileInfo);
                OperateSaveFile.saveLog(Settings.Default.RegisterCode + "-" + DateTime.Now.ToString() + "-ali" + voice);
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (dispatcherTimer != null)
                    {
                        dispatcherTimer.Stop();
                        dispatcherTimer = null;
                    }

                    msgTb.Text = "出错了：" + voiceFileInfo.Name + ex.Message;
                }), DispatcherPriority.SystemIdle);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Replaces the batch with the chosen files after the count and licence checks, reads each
        /// file's duration with FFmpegUtil and resets the progress view to Init. A file longer than
        /// five minutes checks the multi-domain button, whose path splits audio into hour pieces.
        /// </summary>
        private void chooseFileBtn_Click(object sender, RoutedEventArgs e)
        {
            string[] filePaths = CommonTools.chooseFile(null);
            // A null result leaves the current batch untouched.
            if (filePaths == null)
            {
                return;
            }
            if (filePaths.Length > 10)
            {
                MessageBox.Show("一次最大能选择10个文件");
                return;
            }

            if (!Settings.Default.isRegistered && filePaths.Count() > 1)
            {
                _li.Clear();
                MessageBox.Show("未注册版一次只能选择一个文件");
                return;
            }
            if (!Settings.Default.isRegistered && Settings.Default.s2tNum > 6)
            {
                _li.Clear();
                MessageBoxResult result = MessageBox.Show("未注册版最多只能试用7次", "请先注册", MessageBoxButton.OKCancel);
                if (result.Equals(MessageBoxResult.OK))
                {
                    (Window.GetWindow(this) as MainWindow).Register();
                }
                return;
            }
            // Unlike translateBtn_Click, this check blocks only the basic version name. Other
            // registered versions can pick files and are stopped when they try to transcribe.
            if (Settings.Default.isRegistered && "基础版".Equals(Settings.Default.Version))
            {
                _li.Clear();
                MessageBox.Show("录音转写2为高级版功能");
                return;
            }
            try
            {
                // The list is cleared before durations are read. A failure partway leaves only the
                // files read so far, and the grid is not rebound.
                _li.Clear();
                _needTS = new TimeSpan(0);
                foreach (string filePath in filePaths)
                {
                    VoiceFileInfo voiceFileInfo = new VoiceFileInfo();
                    voiceFileInfo.Path = filePath;
                    voiceFileInfo.Status = "新添加";
                    voiceFileInfo.Len = FFmpegUtil.GetVideoDuration(filePath);
                    voiceFileInfo.Name = voiceFileInfo.Path.Substring(voiceFileInfo.Path.LastIndexOf("\\") + 1);
                    // tempPath starts as the source, and ChangeFile may point it at a converted
                    // copy.
                    voiceFileInfo.tempPath = voiceFileInfo.Path;
                    voiceFileInfo.tempLen = voiceFileInfo.Len;
                    if (voiceFileInfo.Len.CompareTo(TimeSpan.FromMinutes(5)) > 0)
                    {
                        multiDomainBtn.IsChecked = true;
                    }
                    _li.Add(voiceFileInfo);
                    _needTS = _needTS.Add(voiceFileInfo.Len);
                }
                // The estimate is one sixth of the total length. Example: files of 30 and 6
                // minutes total 36 minutes, so 6 minutes are expected.
                _needTS = TimeSpan.FromSeconds(_needTS.TotalSeconds / 6);
                _status = (int)S2TStatus.Init;
                _PassedTS = new TimeSpan(0);
                // Draws the Init state directly, then hides the bar until a run starts.
                DoShowProgress(0);
                progressGrid.Visibility = Visibility.Hidden;


            }
            catch (Exception ex)
            {
                // Any exception while building the list is treated as an unsupported file. The
                // help page opens through Process.Start, and a failure there is ignored.
                MessageBox.Show(string.Format("Not a supported input file ({0})", ex.Message));
                try
                {
                    Process.Start(App.getMyWebsite() + "/notsupport.html");
                }
                catch (Exception)
                {
                }
                return;
            }
            dataGrid.ItemsSource = null;
            dataGrid.ItemsSource = _li;
        }
        /// <summary>
        /// Opens the folder of the first grid row, using the same configured-folder mapping as
        /// isExist.
        /// </summary>
        private void openFolderBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dataGrid.HasItems)
                {
                    string Path = (dataGrid.Items.GetItemAt(0) as VoiceFileInfo).Path;
                    if (ConfigMy.GetSettings().Myself)
                    {
                        Path = ConfigMy.GetSettings().Path + Path.Substring(Path.LastIndexOf("\\"));
                    }
                    FileInfo fileInfo = new System.IO.FileInfo(Path);
                    Process.Start(fileInfo.DirectoryName);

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
        /// <summary>
        /// With no row selected, the first row is selected. An empty grid leaves voiceFileInfo
        /// null, and the exception is written to the console.
        /// </summary>
        private void playBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var voiceFileInfo = dataGrid.SelectedItem as VoiceFileInfo;
                if (voiceFileInfo == null)
                {
                    dataGrid.SelectedIndex = 0;
                    voiceFileInfo = dataGrid.SelectedItem as VoiceFileInfo;
                }

                Process.Start(voiceFileInfo.Path);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Looks for the result document with the same path rule as isExist and opens it with the
        /// associated program.
        /// </summary>
        private void openDocBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var voiceFileInfo = dataGrid.SelectedItem as VoiceFileInfo;
                if (voiceFileInfo == null)
                {
                    dataGrid.SelectedIndex = 0;
                    voiceFileInfo = dataGrid.SelectedItem as VoiceFileInfo;
                }

                string Path = voiceFileInfo.Path;
                if (ConfigMy.GetSettings().Myself)
                {
                    Path = ConfigMy.GetSettings().Path + Path.Substring(Path.LastIndexOf("\\"));
                }

                string docPath = Path + "-文稿-转写结果.doc";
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
        /// <summary>
        /// Opens EditWindow modally for the selected or first file. Unlike the play and document
        /// buttons, it reports an empty grid to the user.
        /// </summary>
        private void editBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var voiceFileInfo = dataGrid.SelectedItem as VoiceFileInfo;
                if (voiceFileInfo == null)
                {
                    dataGrid.SelectedIndex = 0;
                    voiceFileInfo = dataGrid.SelectedItem as VoiceFileInfo;
                }
                if (voiceFileInfo == null)
                {
                    MessageBox.Show("没有录音文件");
                    return;
                }
                EditWindow ew = new EditWindow(voiceFileInfo);
                ew.ShowDialog();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Selects the Baidu path used by upload, sendFile and getResult. OnMainWindowClosedAli
        /// saves this choice as index 0.
        /// </summary>
        private void baiduBtn_Checked(object sender, RoutedEventArgs e)
        {
            appKeyAli = "baidu_audio_file";
        }
        /// <summary>
        /// Only writes to the console; the file list is saved on the close message, not here.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("mmm");
        }

    }
}
