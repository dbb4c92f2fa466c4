/*
 * Runs the application's main window. The constructor sets each tab's visibility from flags on
 * App. On load, each tab's Frame is pointed at its page, while registration checking and a version
 * lookup run on pool threads and post their results back through the Dispatcher. Closing saves the
 * chosen tab, sends close notices over Messenger and shuts the application down. A voice path
 * links two threads through the shared ProducerConsumerStream ws: Record starts capture,
 * CaptureOnDataAvailable writes each buffer into ws, and once the WebSocket opens SendAudioData
 * reads chunks back out of ws and sends them.
 */
using DazzleUI2.Demo.alibaba.api;
using DazzleUI2.Demo.Properties;
using DazzleUI2.Demo.util;
using DazzleUI2.Demo.ViewModel;
using DazzleUI2.Demo.window;
using dub.Util;
using Newtonsoft.Json;
using s2t_expert.business;
using sing_broadcast;
using sing_broadcast.Util;
using SuperSocket.ClientEngine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WebSocket4Net;
using WPF.DazzleUI2.Controls;
using selbevexDub.model;
using ixteRa.Pages;


namespace DazzleUI2.Demo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : DazzleWindow
    {
        private DateTime Websocket_Opened_Time = DateTime.Now;
        /// <summary>
        /// Toggle used by S2TBtn_Click: while true, the next click closes the iFlyVoice process
        /// instead of launching it.
        /// </summary>
        private bool isOpenIFly = false;

        /// <summary>
        /// Shared buffer between the capture callback, which writes to it, and SendAudioData, which
        /// reads from it on its own thread. One instance lives as long as the window.
        /// </summary>
        private s2t_expert.model.ProducerConsumerStream ws = new s2t_expert.model.ProducerConsumerStream();
        /// <summary>
        /// Set by control() to the default capture endpoint. Record reads its volume, so it must be
        /// set before Record runs.
        /// </summary>
        private NAudio.CoreAudioApi.MMDevice selectedDevice;
        private float recordLevel;
        private WebSocket websocket;
        private DateTime dateBegin;
        /// <summary>
        /// Created by Record and disposed and cleared by OnRecordingStopped, so null here means no
        /// recorder is alive.
        /// </summary>
        public NAudio.Wave.WaveIn waveSource;

        public MainWindow()
        {
            InitializeComponent();
            this.titleLabel.Content = App.title;
            // Each tab item's visibility comes from a flag on App. DazzleWindow_Loaded reads
            // App.lyzx2 again to decide which pages to load.
            this.ocrTabItem.Visibility = App.ocr;
            this.lyzx2TabItem.Visibility = App.lyzx2 ;
            this.sszxTabItem.Visibility = App.sszx;
            this.gdgjTabitem.Visibility = App.gdgj;
            this.xfkfptTabItem.Visibility = App.xfkfpd;
            // Only on the first start: SetUpPlug runs on a pool thread through BeginInvoke. The
            // flag is cleared and saved right away without waiting for it, so the setup is not
            // attempted again on later starts even if it failed.
            if (Settings.Default.isFirstStart)
            {
                Action setUpPlug = new Action(() =>
                {
                    this.SetUpPlug();
                });
                setUpPlug.BeginInvoke(null, null);
                Settings.Default.isFirstStart = false;
                Settings.Default.Save();
            }
        }


        private void SetUpPlug()
        {
            // The download happens only when the OS major version is below 6; on other systems
            // nothing is done.
            if (Environment.OSVersion.Version.Major < 6)
            {
                this.DownLoadFFmpeg();
            }
        }

        /// <summary>
        /// Empties bin under the current directory, downloads the archive into it, and unzips it
        /// there only if HttpDownload reports success.
        /// </summary>
        private void DownLoadFFmpeg()
        {
            string curPath = Environment.CurrentDirectory;
            string url = "https://files.example/%E8%BD%AF%E4%BB%B6/bin.zip";
            this.deleteBinDir();
            // Paths are built by plain string joining onto the current directory, so they depend
            // on the working directory at call time.
            string zipFile = curPath + "/bin/bin.zip";
            bool success = Util.OperateHttpWeb.HttpDownload(url, zipFile);
            if (success)
            {
                ZipHelper zip = new ZipHelper();
                zip.UnZip(zipFile, curPath + "/bin/");
            }

        }
        /// <summary>
        /// Empties bin but keeps the folder itself: subdirectories are deleted recursively and
        /// files one at a time. Any failure, such as a missing bin folder, is rethrown to the
        /// caller, which then skips the download.
        /// </summary>
        private void deleteBinDir()
        {
            try
            {
                var root = new DirectoryInfo(Environment.CurrentDirectory + "/bin");
                foreach (var d in root.GetFileSystemInfos())
                {
                    if (d is DirectoryInfo)
                    {
                        DirectoryInfo childDir = new DirectoryInfo(d.FullName);
                        childDir.Delete(true);
                    }
                    else
                    {
                        File.Delete(d.FullName);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }


        }

        /// <summary>
        /// Downloads the installer into the current directory and starts it only if the download
        /// succeeded. A failure to start it is ignored.
        /// </summary>
        private void SetUpVC86()
        {
            string curPath = Environment.CurrentDirectory;

            string url = "https://files.example/%E8%BD%AF%E4%BB%B6/vc_redist.x86.exe";
            string zipFile = curPath + "/vc_redist.x86.exe";
            bool success = Util.OperateHttpWeb.HttpDownload(url, zipFile);
            if (success)
            {
                try
                {
                    Process.Start(zipFile);
                }
                catch (Exception)
                {
                }

            }
        }


        private void DazzleButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void DazzleButton_Click_1(object sender, RoutedEventArgs e)
        {
            // Acts as a toggle: a maximized window returns to normal, and any other state becomes
            // maximized.
            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                this.WindowState = System.Windows.WindowState.Normal;
                return;
            }
            this.WindowState = System.Windows.WindowState.Maximized;
        }

        private void DazzleButton_Click_2(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void DazzleWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Which pages load depends on App.lyzx2. When it is visible, four pages are loaded
            // into their frames. Otherwise the zxzx tab is selected and only the xfyun frame is
            // loaded. The frames after this branch load in both cases.
            if (App.lyzx2 == Visibility.Visible)
            {
                this.lyzxFrame.Navigate(new Uri("pages/LYZXPage.xaml", UriKind.Relative));
                this.ocrFrame.Navigate(new Uri("pages/OCRPage.xaml", UriKind.Relative));
                this.lyzxFrame2.Navigate(new Uri("pages/LYZXAliPage.xaml", UriKind.Relative));
                this.realTimeFrame.Navigate(new Uri("pages/RealTimePage.xaml", UriKind.Relative));
            }
            else
            {
                this.zxzxTabItem.IsSelected = true;
                this.xfyunFrame.Navigate(new Uri("pages/IflyPage.xaml", UriKind.Relative));
            }
            this.historyFrame.Navigate(new Uri("pages/ZXJLPage.xaml", UriKind.Relative));
            this.jszxFrame.Navigate(new Uri("pages/JSZXPage.xaml", UriKind.Relative));
            this.helpFrame.Navigate(new Uri("pages/HelpPage.xaml", UriKind.Relative));
            this.pdfFrame.Navigate(new Uri("pages/PdfPage.xaml", UriKind.Relative));
            this.recordFrame.Navigate(new Uri("pages/HYLYPage.xaml", UriKind.Relative));
            this.toolFrame.Navigate(new Uri("pages/ToolPage.xaml", UriKind.Relative));

            // Restores the tab index saved by DazzleWindow_Closing. Because this runs after the
            // branch above, it overrides the zxzx selection made there.
            this.tabControl.SelectedIndex = Settings.Default.tabControlIndex;
            // Verification and ShowVersion both return at once and do their network work on pool
            // threads, so the window appears without waiting for them.
            this.Verification();
            Action showVersion = new Action(() =>
            {
                this.ShowVersion();
            });
            showVersion.BeginInvoke(null, null);
            // After this, any int sent with the token OnLined swaps the page shown in the jszx
            // frame.
            Messenger.Default.Register<int>(1, this.OnLined, "OnLined");
            Messenger.Default.Register<int>(1, this.OnLined, "OnLined");

        }

        private void OnLined(int page)
        {
            // A value of 1 loads the JSZX page and 2 loads the Person page. Any other value, such
            // as 0 or 3, loads the Online page.
            if (page == 1)
            {
                this.jszxFrame.Navigate(new Uri("pages/JSZXPage.xaml", UriKind.Relative));
            }
            else if (page == 2)
            {
                this.jszxFrame.Navigate(new Uri("pages/PersonPage.xaml", UriKind.Relative));
            }
            else
            {
                this.jszxFrame.Navigate(new Uri("pages/OnlinePage.xaml", UriKind.Relative));
            }
        }

        /// <summary>
        /// With no stored register code, this only clears isRegistered. Otherwise it asks the
        /// server on a pool thread and works out the edition from substrings of the reply.
        /// </summary>
        private void Verification()
        {
            if (!String.IsNullOrEmpty(Settings.Default.RegisterCode))
            {
                Action action = new Action(() =>
                {
                    string msg = Util.OperateHttpWeb.Verification(Settings.Default.RegisterCode);
                    // A reply containing success counts as registered. The edition starts as the
                    // free label and is replaced by the first ixteRa marker found, checked in the
                    // order shown. For example, a reply containing success and the online marker
                    // yields the online edition.
                    if (msg.IndexOf("success") > -1)
                    {
                        string version = "免费版";
                        if (msg.IndexOf("ixteRa高级版") > -1)
                        {
                            version = "高级版";
                        }
                        else if (msg.IndexOf("ixteRa在线") > -1)
                        {
                            version = "在线版";
                        }
                        else if (msg.IndexOf("ixteRa基础版") > -1)
                        {
                            version = "基础版";
                        }
                        // Label text is set through the Dispatcher because this code runs off the
                        // UI thread. The settings are written directly here and saved below in
                        // both branches.
                        this.Dispatcher.BeginInvoke((Delegate)(new Action(() =>
                        {
                            this.reTB.Text = "已注册(" + version + ")";
                            this.VipButton.ToolTip = "您已开通" + version + "会员";
                        })), DispatcherPriority.SystemIdle);
                        Settings.Default.Version = version;
                        Settings.Default.isRegistered = true;
                    }
                    else
                    {
                        Settings.Default.isRegistered = false;
                        // Only a reply containing timeout shows the expiry message. Any other
                        // failure just leaves isRegistered false.
                        if (msg.IndexOf("timeout") > -1)
                        {
                            this.Dispatcher.BeginInvoke((Delegate)(new Action(() =>
                            {
                                MessageBox.Show("试用已到期");
                            })), DispatcherPriority.SystemIdle);
                        }
                    }
                    Settings.Default.Save();
                    // The raw reply is serialized as a JSON string and sent to the login log,
                    // whether or not verification succeeded.
                    string sss = JsonConvert.SerializeObject(msg);

                    log.AlibabaLog.PutData(log.AlibabaLog.Login, sss, "s2t");
                });
                action.BeginInvoke(null, null);
            }
            else
            {
                Settings.Default.isRegistered = false;
            }
        }

        /// <summary>
        /// Shows the register dialog modally and, once it closes, refreshes the label from the
        /// settings the dialog may have changed. Any exception is swallowed.
        /// </summary>
        private void registerBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RegisterWindow registerWindow = new RegisterWindow
                {
                    Owner = this
                };
                registerWindow.ShowDialog();
                if (Settings.Default.isRegistered)
                {
                    this.reTB.Text = "已注册(" + Settings.Default.Version + ")";
                }
                else
                {
                    this.reTB.Text = "注册登录";
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Entry point for other code to open the same dialog. Passing null sender and args works
        /// because the handler reads neither.
        /// </summary>
        public void Register()
        {
            this.registerBtn_Click(null, null);
        }

        /// <summary>
        /// Saves the selected tab for the next start. It then notifies every page listening on
        /// these five tokens that the window is closing, and shuts down the whole application.
        /// </summary>
        private void DazzleWindow_Closing(object sender, CancelEventArgs e)
        {
            Settings.Default.tabControlIndex = this.tabControl.SelectedIndex;
            Settings.Default.Save();
            Messenger.Default.Send<int>(1, "MainWindowClosed");
            Messenger.Default.Send<int>(1, "MainWindowClosedAli");
            Messenger.Default.Send<int>(1, "MainWindowClosedReal");
            Messenger.Default.Send<int>(1, "MainWindowClosedOcr");
            Messenger.Default.Send<int>(1, "MainWindowClosedPdf");
            Application.Current.Shutdown();
        }

        private void DazzleButton_Click_3(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageBox.Show("暂不支持换肤功能", "提示");
            }
            catch (Exception)
            {
            }

        }

        private void DazzleButton_Click_4(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageBox.Show("没有新消息", "提示");
            }
            catch (Exception)
            {

            }
        }

        private void DazzleButton_Click_5(object sender, RoutedEventArgs e)
        {
            try
            {
                SetWindow setWindow = new SetWindow();
                setWindow.ShowDialog();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Sends a logout record with an empty payload once the window has closed.
        /// </summary>
        private void DazzleWindow_Closed(object sender, EventArgs e)
        {
            log.AlibabaLog.PutData(log.AlibabaLog.Logout, "", "s2t");
        }

        private void xfkfptTabItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MessageBox.Show("mdmmsaf");
            // Leaving Handled false lets the click continue to the tab item after the message is
            // shown.
            e.Handled = false;
        }

        /// <summary>
        /// Runs on a pool thread: fetches the latest version for soft s2tPC and posts the outcome
        /// to msgLabel. The label's DataContext holds the link that Label_MouseLeftButtonDown
        /// opens. Any failure, including a bad or empty JSON reply, is swallowed and the label is
        /// left unchanged.
        /// </summary>
        private void ShowVersion()
        {
            try
            {
                string uri = "/sysOther/getSoftVersion";
                Dictionary<string, string> reqParams = new Dictionary<string, string>();
                reqParams.Add("soft", "s2tPC");
                string reply = ApiUtil.get(uri, reqParams);
                SysVersion version = JsonConvert.DeserializeObject<SysVersion>(reply);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A null result points the link at a help page on App.getMyWebsite() instead
                    // of a download.
                    if (version == null)
                    {
                        msgLabel.Text = "未返回数据，一般由版本或本机时间引起，点击查看解决办法";
                        msgLabel.DataContext = App.getMyWebsite() + "/wfhsj.html";
                        return;
                    }
                    // The current version is the title with its fixed prefix removed. It is
                    // compared with the server's version by exact string equality, so "3.1" and
                    // "3.10" count as different.
                    string thisVer = App.title.Replace("好易迅转写专家V", "");
                    if (thisVer.Equals(version.version))
                    {
                        // When the versions match, DataContext is left as it was, so no new
                        // download link is set.
                        msgLabel.Text = "软件当前版本" + thisVer + "，最新版本" + thisVer + "，已经是最新版" ;
                       return;
                    }
                    msgLabel.Text = "软件当前版本" + thisVer + "，最新版本" + version.version + "，点击下载安装最新版";
                    msgLabel.DataContext = version.url;
                }), DispatcherPriority.SystemIdle);
            }
            catch
            {

            }

        }

        /// <summary>
        /// Opens msgLabel's link in the default browser only if it parses as an absolute http or
        /// https URI. Anything else, or a missing link, does nothing.
        /// </summary>
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Uri target;
                if (Uri.TryCreate(msgLabel.DataContext.ToString(), UriKind.Absolute, out target)
                    && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps))
                {
                    System.Diagnostics.Process.Start(target.AbsoluteUri);
                    e.Handled = true;
                }
            }
            catch
            {

            }

        }

        private void S2TBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A second click closes the running iFlyVoice process and resets the flag instead
                // of launching again.
                if (isOpenIFly == true)
                {
                    AppTool.CloseApp("iFlyVoice");
                    isOpenIFly = false;
                    return;
                }
                else
                {
                    isOpenIFly = true;
                }
                int iflychoice = 1;
                if (iflychoice != 0)
                {
                    // The app's path is looked up first with true and, if that gives null, again
                    // with false.
                    string appPath = AppTool.AppPath("讯飞输入法", true);
                    if (appPath == null)
                    {
                        appPath = AppTool.AppPath("讯飞输入法", false);
                    }
                    // When no path is found, the user sees a message and the download page is
                    // opened, then the second check shows another message and returns without
                    // launching anything.
                    if (string.IsNullOrWhiteSpace(appPath))
                    {
                        MessageBox.Show("未检测到您电脑上的讯飞输入法，请先安装");
                        Process.Start("https://srf.xunfei.cn/");
                    }
                    if (string.IsNullOrWhiteSpace(appPath))
                    {
                        MessageBox.Show("请先安装讯飞输入法");
                        return;
                    }
                    // Any running iFlyVoice process is closed first. The executable path is formed
                    // by replacing uninstall.exe with iFlyVoice.exe in the same folder.
                    AppTool.CloseApp("iFlyVoice");
                    Process.Start(appPath.Replace("\\uninstall.exe", "\\iFlyVoice.exe"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void ControlBtn_Click(object sender, RoutedEventArgs e)
        {
            // This and SearchBtn_Click both switch to tab index 2; OcrBtn_Click uses index 3.
            this.tabControl.SelectedIndex = 2;
        }

        private void SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            this.tabControl.SelectedIndex = 2;
        }

        private void TranslateBtn_Click(object sender, RoutedEventArgs e)
        {
            this.S2TBtn_Click(sender, e);
        }

        /// <summary>
        /// Chooses the active capture device whose ID matches the default console capture endpoint,
        /// then calls Record. If none matches, selectedDevice stays null and Record fails on its
        /// volume read, which Record reports itself.
        /// </summary>
        private void control()
        {
            try
            {
                NAudio.CoreAudioApi.MMDeviceEnumerator enumerator = new NAudio.CoreAudioApi.MMDeviceEnumerator();
                NAudio.CoreAudioApi.MMDevice[] array = enumerator.EnumerateAudioEndPoints(NAudio.CoreAudioApi.DataFlow.Capture, NAudio.CoreAudioApi.DeviceState.Active).ToArray<NAudio.CoreAudioApi.MMDevice>();
                NAudio.CoreAudioApi.MMDevice defaultDevice = enumerator.GetDefaultAudioEndpoint(NAudio.CoreAudioApi.DataFlow.Capture, NAudio.CoreAudioApi.Role.Console);
                this.selectedDevice = array.FirstOrDefault((NAudio.CoreAudioApi.MMDevice x) => x.ID == defaultDevice.ID);
                this.Record();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        private void OcrBtn_Click(object sender, RoutedEventArgs e)
        {
            this.tabControl.SelectedIndex = 3;
        }

        private void tb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.myPopup.IsOpen = false;
        }

        /// <summary>
        /// Stopping capture raises RecordingStopped, where OnRecordingStopped disposes the
        /// recorder. Closing the socket makes SendAudioData leave its loop at the next state check.
        /// Errors are ignored so this is safe to call after a partial start.
        /// </summary>
        private void Stop()
        {
            try
            {
                if (this.waveSource != null)
                {
                    this.waveSource.StopRecording();
                }
                if (this.websocket != null)
                {
                    this.websocket.Close();
                }
            }
            catch
            {

            }

        }
        /// <summary>
        /// Capture starts before the socket is opened, so audio collects in ws during the
        /// handshake. Credentials default to the config values and are replaced by decrypted values
        /// from a recharge card when one is returned.
        /// </summary>
        public void Record()
        {
            try
            {
                this.dateBegin = DateTime.Now;
                this.waveSource = new NAudio.Wave.WaveIn();
                // 16000 Hz, 16-bit, mono PCM, which is 32000 bytes per second going into ws.
                this.waveSource.WaveFormat = new NAudio.Wave.WaveFormat(16000, 16, 1);
                this.recordLevel = this.selectedDevice.AudioEndpointVolume.MasterVolumeLevelScalar;
                this.waveSource.RecordingStopped += new EventHandler<NAudio.Wave.StoppedEventArgs>(this.OnRecordingStopped);
                this.waveSource.DataAvailable += new EventHandler<NAudio.Wave.WaveInEventArgs>(this.CaptureOnDataAvailable);
                this.waveSource.StartRecording();
                string appId = config.ConfigMy.APPID;
                string secretKey = config.ConfigMy.SECRET_KEY;
                RechargeCard card = RechargeCardTool.getRechargeCardPublic(Settings.Default.RegisterCode, 1, "s2t_ifly");
                if(card!=null)
                {
                    appId = AESUtil.AesDecrypt(card.appId, AESUtil.AESPW);
                    secretKey = AESUtil.AesDecrypt(card.secretKey, AESUtil.AESPW);
                }
                // The handshake URL is the configured base URL followed by the parameters signed
                // with the chosen appId and secretKey.
                string handShakeParams = config.ConfigMy.BASE_URL + IFlyAuthorizationUtil.getHandShakeParams(appId, secretKey);
                this.websocket = new WebSocket(handShakeParams, "", null, null, "", "", WebSocketVersion.None, null, SslProtocols.None, 0);
                this.websocket.Opened += new EventHandler(this.Websocket_Opened);
                this.websocket.Error += new EventHandler<SuperSocket.ClientEngine.ErrorEventArgs>(this.Websocket_Error);
                this.websocket.Closed += new EventHandler(this.Websocket_Closed);
                this.websocket.MessageReceived += new EventHandler<WebSocket4Net.MessageReceivedEventArgs>(this.Websocket_MessageReceived);
                this.websocket.Open();
            }
            catch (Exception e)
            {
                // The recorder may already be capturing; stop it so it is released.
                this.Stop();
                MessageBox.Show(e.Message);
            }

        }

        /// <summary>
        /// Disposes and clears the recorder when capture ends, so the next Record creates a fresh
        /// one.
        /// </summary>
        private void OnRecordingStopped(object sender, NAudio.Wave.StoppedEventArgs e)
        {
            try
            {
                this.waveSource.Dispose();
                this.waveSource = null;
            }
            catch
            {

            }

        }

        /// <summary>
        /// Each message is parsed by IFlyWebSocketContent.getContent and its result is printed.
        /// Only results whose st.type is "0" are passed on to Search. Parse failures are written to
        /// the console.
        /// </summary>
        private void Websocket_MessageReceived(object sender, WebSocket4Net.MessageReceivedEventArgs e)
        {
            try
            {
                Model.Cn mod = ifly.util.IFlyWebSocketContent.getContent(e.Message);
                Console.WriteLine(mod.result);
                if ("0".Equals(mod.st.type))
                {
                    this.Search(mod.result);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Opens the default browser on a web search for the text. Null becomes an empty query, and
        /// the text is escaped so spaces and symbols survive in the query string.
        /// </summary>
        private void Search(string words)
        {
            try
            {
                Process.Start("https://www.baidu.com/s?wd=" + Uri.EscapeDataString(words ?? string.Empty));
            }
            catch (Exception)
            {
            }
        }

        private void Websocket_Closed(object sender, EventArgs e)
        {
            try
            {
                System.Console.WriteLine("Websocket_Closed" + e.ToString());
            }
            catch
            {

            }

        }

        private void Websocket_Error(object sender, SuperSocket.ClientEngine.ErrorEventArgs e)
        {
            System.Console.WriteLine("Websocket_Error" + e.Exception.Message);
        }

        /// <summary>
        /// Each time the socket opens, a new foreground thread starts SendAudioData. Sending begins
        /// only after the handshake completes.
        /// </summary>
        private void Websocket_Opened(object sender, EventArgs e)
        {
            try
            {
                Websocket_Opened_Time = DateTime.Now;
                System.Console.WriteLine("Websocket_Opened");
                Thread thread = new Thread(new ThreadStart(this.SendAudioData));
                thread.Start();
            }
            catch
            {

            }

        }

        /// <summary>
        /// Loop: wait 40 ms, read one chunk of CHUNCKED_SIZE bytes from ws, stop once the socket is
        /// no longer open, otherwise send the chunk. After the loop a JSON end marker is sent. Any
        /// exception ends the thread with a console message.
        /// </summary>
        private void SendAudioData()
        {
            try
            {
                while (true)
                {
                    System.Threading.Thread.Sleep(40);
                    byte[] buffer = new byte[config.ConfigMy.CHUNCKED_SIZE];
                    this.ws.Read(buffer, 0, config.ConfigMy.CHUNCKED_SIZE);
                    if (this.websocket.State != WebSocketState.Open)
                    {
                        break;
                    }
                    this.websocket.Send(buffer, 0, buffer.Length);
                }
                this.websocket.Send("{\"end\": true}");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Runs on the recorder's callback. Only BytesRecorded bytes are written, because Buffer
        /// can be larger than the data it holds.
        /// </summary>
        private void CaptureOnDataAvailable(object sender, NAudio.Wave.WaveInEventArgs waveInEventArgs)
        {
            try
            {
                this.ws.Write(waveInEventArgs.Buffer, 0, waveInEventArgs.BytesRecorded);
            }
            catch (Exception)
            {
            }
        }

    }
}
