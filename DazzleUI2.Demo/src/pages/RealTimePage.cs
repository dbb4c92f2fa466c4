/*
 * Runs live speech-to-text on the page: a start first passes the trial and registration gate, then
 * builds an iFlyISR on the chosen capture device. Each recognized fragment is appended to a text
 * box and, when it is open, to a subtitles window. When recording is checked, an NAudio WaveIn
 * writes the same device to a 16 kHz mono wav in the result folder, and stopping closes that file
 * and adds it to _li. Stopping also schedules a save of the rich text box as a .txt and a .doc,
 * named after the wav or after a timestamp, five seconds later on a background thread. The list
 * buttons then play a wav, open its matching .doc, open the folder or launch an editor.
 */
using DazzleUI2.Demo.config;
using DazzleUI2.Demo.Model;
using DazzleUI2.Demo.util;
using DazzleUI2.Demo.window;
using DazzleUI2.Demo.selbevex;
using iFlyDotNet;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Resources;
using SelbeVexModel;

namespace DazzleUI2.Demo.pages
{
    /// <summary>
    /// RealTimePage.xaml 的交互逻辑
    /// </summary>
    public partial class RealTimePage : Page
    {



        private enum EngineType
        {
            sys, ifly, sogou
        }

        EngineType engineType = EngineType.ifly;



        private string enginePath;

        Status _status;



        /// <summary>
        /// Current recognition session. startBtn replaces it and reads voice_flag to refuse a
        /// second start while one runs, and stopBtn stops it.
        /// </summary>
        private iFlyISR isr;//定义

        // 与 LYZXPage 内置引擎相同的引擎参数
        private string login_params = "appid = YOUR_APPID, work_dir = .";
        private string session_begin_params = "sub = iat, domain = iat, language = zh_cn, accent = mandarin, sample_rate = 16000, result_type = plain, result_encoding = gb2312";

        private int t;

        /// <summary>
        /// Bound as DataContext. Its CurrentFileName carries the wav name from startBtn to stopBtn
        /// and the delayed save, and stays null when nothing was recorded.
        /// </summary>
        RealTimeViewModel rtvm;

        SubtitlesWindow subtitlesWindow;

        // 勾选录音时本次会话的录音设备和 wav 文件
        private NAudio.Wave.WaveIn waveIn;
        /// <summary>
        /// Both stay null unless recording was checked at start. stopBtn tests waveIn to decide
        /// whether a wav must be closed and listed.
        /// </summary>
        private NAudio.Wave.WaveFileWriter waveWriter;


        public RealTimePage()
        {
            InitializeComponent();


            rtvm = new RealTimeViewModel();
            this.DataContext = rtvm;

            // 录音设备列表，下标即 WaveIn 的设备号
            for (int i = 0; i < NAudio.Wave.WaveIn.DeviceCount; i++)
                CaptureDevicesCBox.Items.Add(NAudio.Wave.WaveIn.GetCapabilities(i).ProductName);

            // 语音文件列表显示 _li
            listView.ItemsSource = _li;


        }

        /// <summary>
        /// Shown in listView. stopBtn adds each finished wav, and the play, open-document, folder
        /// and edit buttons read entries back through the list view.
        /// </summary>
        ObservableCollection<VoiceFileInfo> _li = new ObservableCollection<VoiceFileInfo>();

        /// <summary>
        /// Runs before every start. For an unregistered copy, s2tNum counts started sessions, so
        /// with the test "&gt; 6" starts succeed while it is 0 to 6, which is seven times; the
        /// eighth click shows the prompt, and OK opens registration. For a registered copy the
        /// saved code is verified over HTTP on each start, and a reply without "success", or one
        /// naming the online edition, refuses the start.
        /// </summary>
        private bool IsHasRight()
        {
            //非注册版本
            if (!Properties.Settings.Default.isRegistered && Properties.Settings.Default.s2tNum > 6)
            {
                if (MessageBox.Show("未注册版最多只能试用7次", "请先注册", MessageBoxButton.OKCancel).Equals(MessageBoxResult.OK))
                {
                    (Window.GetWindow(this) as MainWindow).Register();
                }
                return false;
            }
            //如果注册了账号
            if (Properties.Settings.Default.isRegistered)
            {
                var res = Util.OperateHttpWeb.Verification(Properties.Settings.Default.RegisterCode);

                if (res.IndexOf("success") == -1)
                {
                    MessageBox.Show("您已经退出登录，请重新注册");
                    return false;

                }
                if (res.IndexOf("S2T在线") > 0)
                {
                    MessageBox.Show("在线版只能使用在线转写功能");
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Handles each recognized fragment. Empty fragments and a lone full-width question mark
        /// are dropped. The UI update is queued on the Dispatcher at SystemIdle priority, so it
        /// runs only when the UI thread is otherwise idle. A full-width period also starts a new
        /// line: fragments "你好" then "。" leave "你好。" followed by a line break.
        /// </summary>
        private void Asr_DataAvailable(object sender, iFlyISR.DataArrivedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.result))
                return;
            if ("？".Equals(e.result))
                return;


            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                nihaoTest.Text += e.result;
                if ("。".Equals(e.result))
                    nihaoTest.Text += "\r\n";
                richTextBox.ScrollToEnd();
                try
                {
                    // 字幕出错不影响转写
                    ShowSubtitles(nihaoTest.Text);
                }
                catch { }



            }), System.Windows.Threading.DispatcherPriority.SystemIdle, null);

        }

        /// <summary>
        /// This handler and the next two only write to the console: recorder data, the endpoint
        /// state as true or false, and session end.
        /// </summary>
        private void Rec_DataAvailable(object sender, iFlyISR.DataArrivedEventArgs e)
        {
            Console.WriteLine(e.result + "mmm");
        }

        private void Voice_control(object sender, iFlyISR.RecEpStatesEventArgs e)
        {
            Console.WriteLine(e.result ? "Voicetrue" : "Voicefalse");
        }

        private void Isr_ISREnd(object sender, EventArgs e)
        {
            Console.WriteLine(e.ToString() + "end");
        }


        /// <summary>
        /// Runs on the background thread started by stopBtn, so the rich text box is read through
        /// Dispatcher.Invoke. A given name keeps its part before the last dot, so "X.wav" becomes
        /// "X.doc" beside "X.txt", while a null or empty name gets a timestamp. The template is
        /// read first, so if it is missing no file is written and a message box appears. The .txt
        /// is written before the .doc is attempted.
        /// </summary>
        private void save2Doc(string docName)
        {
            //先做一个word的模板，然后把文本查入进去。

            try
            {
                StreamReader sr = new StreamReader(@"docTemplate.xml");
                string demo = sr.ReadToEnd();
                sr.Close();

                string resultContent;
                string resultPath;
                string resultFile;
                if (string.IsNullOrEmpty(docName))
                {
                    docName = string.Format("SelbeVexAudio {0:yyy-MM-dd HH-mm-ss}.doc", DateTime.Now);
                }
                else
                {
                    var f = docName.LastIndexOf(".");

                    docName = docName.Substring(0, f) + ".doc";
                }

                resultContent = Dispatcher.Invoke(new Func<string>(() =>
                {
                    TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                    return textRange.Text;
                }));

                // 获取临时文件夹位置
                resultPath = Path.Combine(Path.GetTempPath(), "SelbeVexAudio");
                // A user-chosen folder from the settings replaces the temp folder; a missing folder
                // is created before the files are written.
                if (ConfigMy.GetSettings().Myself)
                {
                    resultPath = ConfigMy.GetSettings().Path;
                }
                // Uses the same folder rule as the wav in startBtn, so openDocBtn can find the
                // .doc beside its wav by swapping the extension.
                Directory.CreateDirectory(resultPath);
                resultFile = Path.Combine(resultPath, docName);
                FileStream nrresultFile = new FileStream(Path.Combine(resultPath, docName.Replace(".doc", ".txt")), FileMode.Create);
                StreamWriter stwresultFile = new StreamWriter(nrresultFile);
                stwresultFile.Write(resultContent);
                stwresultFile.Flush();
                stwresultFile.Close();
                nrresultFile.Close();
                try
                {
                    // If WordUtil throws, the catch below writes the filled template under the
                    // same .doc name instead.
                    WordUtil.WordWrite(resultFile, resultContent);
                    //这个是创建word文件     
                }
                catch { //如果创建出现错误，选择替代

                    FileStream fs = new FileStream(resultFile, FileMode.Create);
                    StreamWriter sw = new StreamWriter(fs);
                    // Fills the template's four placeholders: the transcribed text, a fixed title
                    // and two empty fields.
                    string realResult = demo.Replace("${resultContent}", resultContent).Replace("${titleone}", "转写结果").Replace("${titletwo}", "").Replace("${resultDetail}", "");
                    sw.Write(realResult);
                    sw.Flush();
                    sw.Close();
                    fs.Close();
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("出错了" + ex.Message);
            }
        }

        /// <summary>
        /// Opens the selected wav with the shell's default handler for its file type.
        /// </summary>
        private void playBtn_Click(object sender, RoutedEventArgs e)
        {
            var selItem = (VoiceFileInfo)listView.SelectedItem;
            if (selItem == null)
            {
                MessageBox.Show("请先选择播放的语音文件");
                return;
            }
            Process.Start(selItem.Path);
        }

        /// <summary>
        /// Looks for the .doc that save2Doc wrote for a listed wav by replacing everything after
        /// the last dot. With no selection, the first entry is selected and used. Any exception is
        /// shown in a message box.
        /// </summary>
        private void openDocBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var selItem = (VoiceFileInfo)listView.SelectedItem;
                if (selItem == null)
                {
                    listView.SelectedIndex = 0;
                    selItem = (VoiceFileInfo)listView.SelectedItem;
                }
                var filePath = selItem.Path.Substring(0, selItem.Path.LastIndexOf(".")) + ".doc";
                if (File.Exists(filePath))
                {
                    Process.Start(filePath);
                }
                else
                {
                    MessageBox.Show("不存在该语音文件对应的转写结果");
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }

        }

        /// <summary>
        /// Opens the folder of the first listed wav. With an empty list it falls back to the same
        /// temp-or-settings folder rule used when saving.
        /// </summary>
        private void openFolderBtn_Click(object sender, RoutedEventArgs e)
        {
            if (listView.HasItems)
            {
                var selItem = (VoiceFileInfo)listView.Items.GetItemAt(0);
                FileInfo f = new FileInfo(selItem.Path);
                Process.Start(f.DirectoryName);
                return;
            }
            var resultPath = Path.Combine(Path.GetTempPath(), "SelbeVexAudio");
            // 如果是自定义了路径
            if (ConfigMy.GetSettings().Myself)
            {
                resultPath = ConfigMy.GetSettings().Path;
            }
            Process.Start(resultPath);
        }

        /// <summary>
        /// Opens EditWindow modally for the selected entry; the page waits until it closes.
        /// </summary>
        private void editBtn_Click(object sender, RoutedEventArgs e)
        {
            VoiceFileInfo selectInfo = (VoiceFileInfo)listView.SelectedItem;
            if (selectInfo == null)
            {
                MessageBox.Show("请先选择编辑的语音文件");
                return;
            }
            EditWindow edit = new EditWindow(selectInfo);
            edit.ShowDialog();
        }


        /// <summary>
        /// Mirrors the text into the rich text box that save2Doc reads. When the new text starts
        /// with the last paragraph's text, that paragraph is replaced in place; otherwise a new
        /// paragraph is added. For example, if the last paragraph is "你好", new text "你好吗" replaces
        /// it, while "再见" adds a paragraph. Whitespace-only text is ignored, and any error here is
        /// swallowed.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                var source = (TextBox)sender;

                var now = source.Text;
                if (string.IsNullOrWhiteSpace(now))
                {
                    return;
                }
                try
                {
                    ShowSubtitles(now);
                }
                catch { }
                var lastBlock = richTextBox.Document.Blocks.LastBlock;
                if (lastBlock == null)
                {
                    Paragraph p = new Paragraph();
                    p.Inlines.Clear();
                    p.Inlines.Add(now);
                    richTextBox.Document.Blocks.Add(p);
                    return;
                }
                Paragraph lastP = richTextBox.Document.Blocks.LastBlock as Paragraph;
                TextRange textRange = new TextRange(lastP.ContentStart,lastP.ContentEnd);

                var  txt= textRange.Text; 

                if (now.StartsWith(txt))
                {
                    lastP.Inlines.Clear();
                    lastP.Inlines.Add(now);
                }
                else
                {
                    Paragraph p = new Paragraph();
                    p.Inlines.Clear();
                    p.Inlines.Add(now);
                    richTextBox.Document.Blocks.Add(p);
                }

            }
            catch { }
           
        }

        /// <summary>
        /// Does nothing while the subtitles checkbox is unchecked, because the window field is null
        /// then.
        /// </summary>
        private void ShowSubtitles(string text)
        {
            if (subtitlesWindow == null)
            {
                return;
            }
            subtitlesWindow.ShowContent(text);
        }


        private void startBtn_Click(object sender, RoutedEventArgs e)
        {
            // Returns when IsHasRight refuses or a session is already running, so a repeated click
            // does not start a second session.
            if (!IsHasRight() || (isr != null && isr.voice_flag))
                return;
            try
            {
                // 未选设备时用 0 号设备
                isr = new iFlyISR(login_params, session_begin_params, Math.Max(CaptureDevicesCBox.SelectedIndex, 0));
                // Handlers are attached before iatStart, so events from the new session have a
                // listener from the start.
                isr.DataArrived += Asr_DataAvailable;
                isr.RecRunning += Rec_DataAvailable;
                isr.RecEpStates += Voice_control;
                isr.ISREnd += Isr_ISREnd;
                isr.iatStart();
                // 每次开始转写计一次试用
                Properties.Settings.Default.s2tNum += 1;
                // Reached only when iatStart returns without throwing, so a failed start is not
                // counted against the seven trial uses.
                Properties.Settings.Default.Save();
                // Cleared on each start so that a session without recording saves under a
                // timestamped name, not under the previous wav's name.
                rtvm.CurrentFileName = null;
                if (isRecordCBox.IsChecked == true)
                {
                    // 录音存到结果文件夹，转写结果与它同名
                    var resultPath = Path.Combine(Path.GetTempPath(), "SelbeVexAudio");
                    if (ConfigMy.GetSettings().Myself)
                    {
                        resultPath = ConfigMy.GetSettings().Path;
                    }
                    Directory.CreateDirectory(resultPath);
                    rtvm.CurrentFileName = string.Format("SelbeVexAudio {0:yyy-MM-dd HH-mm-ss}.wav", DateTime.Now);
                    // 与 iFlyISR 相同的 16 kHz 16 位单声道
                    waveWriter = new NAudio.Wave.WaveFileWriter(Path.Combine(resultPath, rtvm.CurrentFileName), new NAudio.Wave.WaveFormat(16000, 16, 1));
                    waveIn = new NAudio.Wave.WaveIn();
                    // Uses the same device index as the recognizer, so the wav captures the same
                    // microphone.
                    waveIn.DeviceNumber = Math.Max(CaptureDevicesCBox.SelectedIndex, 0);
                    waveIn.WaveFormat = waveWriter.WaveFormat;
                    // WaveIn_DataAvailable streams each buffer into waveWriter until stopBtn stops
                    // recording.
                    waveIn.DataAvailable += WaveIn_DataAvailable;
                    waveIn.StartRecording();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("出错了" + ex.Message);
            }
        }

        private void WaveIn_DataAvailable(object sender, NAudio.Wave.WaveInEventArgs e)
        {
            // Writes only BytesRecorded, since the buffer can be larger than the data it holds.
            waveWriter.Write(e.Buffer, 0, e.BytesRecorded);
        }

        /// <summary>
        /// Stops recognition, then, if recording, closes the wav and lists it. The save waits five
        /// seconds on a thread-pool delegate, so results arriving after iatStop can still reach the
        /// text. It reads rtvm.CurrentFileName at that later moment.
        /// </summary>
        private void stopBtn_Click(object sender, RoutedEventArgs e)
        {
            if (isr != null)
                isr.iatStop();
            if (waveIn != null)
            {
                // 停止录音，关闭 wav 文件并加入语音文件列表
                waveIn.StopRecording();
                waveIn.Dispose();
                waveIn = null;
                VoiceFileInfo vfi = new VoiceFileInfo();
                // The path is read before Dispose, which finalizes the wav header.
                vfi.Path = waveWriter.Filename;
                vfi.Name = rtvm.CurrentFileName;
                waveWriter.Dispose();
                waveWriter = null;
                _li.Add(vfi);
            }
            Action action = () =>
            {
                Thread.Sleep(5 * 1000);
                save2Doc(rtvm.CurrentFileName);

            };
            action.BeginInvoke(null, null);

        }

        /// <summary>
        /// Checking creates and shows a fresh subtitles window; unchecking closes it and clears the
        /// field so ShowSubtitles stops. Errors are swallowed.
        /// </summary>
        private void ShowSubtitlesCheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var c = (CheckBox)sender;
                if (c.IsChecked == true)
                {
                    subtitlesWindow = new SubtitlesWindow();
                    subtitlesWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                    subtitlesWindow.Show();
                }
                else
                {
                    subtitlesWindow.Close();
                    subtitlesWindow = null;
                }
            }
            catch { }

        }
    }
}
