/*
 * Lets the user pick image files, run each one through a printed-text or handwriting recognition
 * request, and save the parsed text. The output is either one combined file or one file per image.
 * The constructor restores the recognition mode, save mode and file list from ocr.json in the
 * program folder. A messenger handler writes them back when the "MainWindowClosedOcr" message
 * arrives. translateBtn_Click checks registration and trial use, disables the controls, starts a
 * 100 ms DispatcherTimer and runs forTranslate on a background delegate. The worker updates
 * _status and item statuses, the timer reads _status to redraw the progress strip, and UI updates
 * from the worker go through Dispatcher.BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using sing_broadcast;
using DazzleUI2.Demo.Model;
using DazzleUI2.Demo.util;
using Util;
using WpfSplit;

namespace DazzleUI2.Demo.pages
{
    public partial class OCRPage : Page
    {
        /// <summary>
        /// Bound to dataGrid and read by the background worker during a run. Its first entry
        /// decides the combined output file, the duplicate-result check and the folder that gets
        /// opened.
        /// </summary>
        private ObservableCollection<VoiceFileInfo> _li = new ObservableCollection<VoiceFileInfo>();

        /// <summary>
        /// Written by forTranslate on the worker thread and read by DoShowProgress on the UI
        /// thread. chooseFileBtn_Click resets it to Init.
        /// </summary>
        S2TStatus _status = S2TStatus.LoadingFile;

        /// <summary>
        /// A new timer is created for each run. It is stopped and set to null when DoShowProgress
        /// reaches S2Ted, or when the worker throws.
        /// </summary>
        System.Windows.Threading.DispatcherTimer dispatcherTimer;

        /// <summary>
        /// Not reset by translateBtn_Click, so a new run continues the sub-second count from
        /// wherever the last run left it.
        /// </summary>
        int times = 0;

        System.TimeSpan _PassedTS = TimeSpan.Zero;

        /// <summary>
        /// Holds "Printedtext" or "Handwriting". forTranslateOne sends no request for any other
        /// value, so an empty string gets parsed.
        /// </summary>
        private String ocrType = "Printedtext";

        /// <summary>
        /// Holds "One" or "Multiple". Nothing is saved for any other value.
        /// </summary>
        private String saveType = "One";

        public OCRPage()
        {
            InitializeComponent();
            //注册消息
            Messenger.Default.Register<int>(1, OnMainWindowClosedOcr, "MainWindowClosedOcr");

            // Must follow InitializeComponent because Remember sets IsChecked on the named radio
            // buttons and binds dataGrid.
            Remember();
        }

        /// <summary>
        /// Any failure, such as a missing or unreadable ocr.json, is swallowed. The radio buttons
        /// then keep their XAML state and the fields keep their initial values.
        /// </summary>
        private void Remember()
        {
            try
            {
                RememberModel model = Newtonsoft.Json.JsonConvert.DeserializeObject<RememberModel>(JsonFileHelper.Read(AppDomain.CurrentDomain.BaseDirectory + "ocr.json"));

                // Used when the file deserializes to null: printed text (1) and a single combined
                // file (0).
                int type = 1, saveType = 0;

                if (model != null)
                {
                    type = model.index;
                    saveType = model.index2;
                }

                // Index 0 selects handwriting and 1 selects printed text. Any other stored value
                // leaves both the buttons and ocrType unchanged.
                switch (type)
                {
                    case 0:
                        HandwritingBtn.IsChecked = true;

                        // The handler is also called directly because setting IsChecked to true on
                        // a button that is already checked raises no Checked event.
                        HandwritingBtn_Checked(null, null);
                        break;

                    case 1:
                        PrintedtextBtn.IsChecked = true;

                        PrintedtextBtn_Checked(null, null);
                        break;
                }

                switch (saveType)
                {
                    case 0:
                        OneBtn.IsChecked = true;

                        OneBtn_Checked(null, null);
                        break;

                    case 1:
                        MultipleBtn.IsChecked = true;

                        MultipleBtn_Checked(null, null);
                        break;
                }

                // With no saved model, only the defaults are applied and the list stays empty.
                if (model == null)
                {
                    return;
                }

                // A null li in the file throws here, and the catch leaves the list partly or
                // wholly empty.
                foreach (VoiceFileInfo vi in model.li)
                {
                    _li.Add(vi);
                }

                // Clearing ItemsSource first forces the grid to rebind to _li.
                dataGrid.ItemsSource = null;
                dataGrid.ItemsSource = _li;
            }
            catch
            {
            }
        }

        /// <summary>
        /// 窗体关闭前记下当前信息
        /// </summary>
        /// <param name="obj"></param>
        private void OnMainWindowClosedOcr(int obj)
        {
            // Reverses the mapping used by Remember: "Printedtext" becomes 1 and anything else 0;
            // "One" becomes 0 and anything else 1. Errors are ignored, so a failed write does not
            // propagate to the sender.
            try
            {
                RememberModel model = new RememberModel();

                if ("Printedtext".Equals(ocrType))
                {
                    model.index = 1;
                }
                else
                {
                    model.index = 0;
                }

                if ("One".Equals(saveType))
                {
                    model.index2 = 0;
                }
                else
                {
                    model.index2 = 1;
                }

                // Copies the observable collection into a plain List for RememberModel.li.
                List<VoiceFileInfo> li = new List<VoiceFileInfo>();

                li.AddRange(_li);

                model.li = li;

                String json = Newtonsoft.Json.JsonConvert.SerializeObject(model);

                JsonFileHelper.Write(AppDomain.CurrentDomain.BaseDirectory + "ocr.json", json);
            }
            catch
            {
            }
        }

        ///<summary>
        /// 处理翻译按钮点击事件
        ///</summary>
        ///<param name="sender">事件触发对象</param>
        ///<param name="e">事件</param>
        private void translateBtn_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in this order: an empty list, an unregistered copy with more than one
            // file, an unregistered copy whose trial count is used up, and then online
            // verification for registered copies.
            if (_li.Count < 1)
            {
                MessageBox.Show("请选择需要识别的文件");
                return;
            }

            if (!Properties.Settings.Default.isRegistered && (_li.Count()) > 1)
            {
                MessageBox.Show("未注册版一次只能选择一个文件");
                return;
            }

            // s2tNum counts completed runs. Values 0 through 6 are allowed, so the seventh run is
            // the last one: after it s2tNum is 7 and this check blocks the next run.
            if (!Properties.Settings.Default.isRegistered && Properties.Settings.Default.s2tNum > 6)
            {
                // Clearing the bound observable collection also empties the grid.
                _li.Clear();

                MessageBoxResult result = MessageBox.Show("未注册版最多只能试用7次", "请先注册", MessageBoxButton.OKCancel);

                if (result.Equals(MessageBoxResult.OK))
                {
                    (Window.GetWindow(this) as MainWindow).Register();
                }

                return;
            }

            #region 提示会员

            if (Properties.Settings.Default.isRegistered)
            {
                // Registered copies are verified online on every run by searching the response
                // text for marker strings.
                string res = OperateHttpWeb.Verification(Properties.Settings.Default.RegisterCode);

                if (res.IndexOf("success") == -1)
                {
                    MessageBox.Show("您已经退出登录，请重新注册");

                    return;
                }

                if (res.IndexOf("S2T在线") > 0)
                {
                    MessageBox.Show("在线版只能使用在线转写功能");

                    return;
                }

                // The response must contain one of the two tier markers. Otherwise the VIP window
                // opens modally and the run does not start.
                if (res.IndexOf("基础版") == -1 && res.IndexOf("高级版") == -1)
                {
                    MessageBox.Show("该功能需要开通会员");

                    DazzleUI2.Demo.window.OpenVipWindow pw = new DazzleUI2.Demo.window.OpenVipWindow();
                    pw.ShowDialog();
                    return;
                }
            }


            #endregion

            // Only the first file's result is checked for before asking whether to recognize
            // again.
            if (isExist())
            {
                if (MessageBoxResult.No.Equals(MessageBox.Show("已存在该文件的识别结果，是否重新识别?", "是否重新识别", MessageBoxButton.YesNo)))
                {
                    return;
                }
            }

            // The mode buttons, save buttons and file picker stay disabled while the worker reads
            // ocrType, saveType and _li.
            chooseFileBtn.IsEnabled = false;
            translateBtn.IsEnabled = false;
            HandwritingBtn.IsEnabled = false;
            PrintedtextBtn.IsEnabled = false;
            OneBtn.IsEnabled = false;
            MultipleBtn.IsEnabled = false;

            msgTb.Visibility = Visibility.Visible;
            msgTb.Text = "...";

            this.progressGrid.Visibility = Visibility.Visible;

            // Each run counts its own elapsed time from zero.
            _PassedTS = TimeSpan.Zero;
            // Ticks every 100 ms. ShowProgress turns every 10 ticks into one shown second.
            dispatcherTimer = new System.Windows.Threading.DispatcherTimer(DispatcherPriority.Render);
            dispatcherTimer.Tick += new EventHandler(ShowProgress);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            dispatcherTimer.IsEnabled = true;
            dispatcherTimer.Start();

            // Action.BeginInvoke runs forTranslate on a thread-pool thread with no callback. The
            // click handler returns at once.
            new Action(() =>
            {
                try
                {
                    forTranslate();
                }
                catch (Exception ex)
                {
                    // The error path stops the timer but leaves _status at S2Ting, so the progress
                    // strip freezes where it was.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        dispatcherTimer.Stop();

                        dispatcherTimer = null;

                        MessageBox.Show("出错了。" + ex.Message);

                        return;
                    }), System.Windows.Threading.DispatcherPriority.SystemIdle);
                }

                // Posted after any error handler, at the same priority, so it runs for failed runs
                // too. It re-enables the controls and counts the run.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    chooseFileBtn.IsEnabled = true;
                    translateBtn.IsEnabled = true;
                    HandwritingBtn.IsEnabled = true;
                    PrintedtextBtn.IsEnabled = true;
                    OneBtn.IsEnabled = true;
                    MultipleBtn.IsEnabled = true;

                    // Incremented once per run, not once per file.
                    Properties.Settings.Default.s2tNum += 1;

                    Properties.Settings.Default.Save();

                }), System.Windows.Threading.DispatcherPriority.SystemIdle);
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// 是否已经存在识别结果
        /// </summary>
        /// <returns></returns>
        private Boolean isExist()
        {
            // Assumes _li is non-empty. translateBtn_Click checks the count before calling this.
            string path = _li.ElementAt(0).Path;

            if (config.ConfigMy.GetSettings().Myself)
            {
                // When the custom output folder setting is on, the image's folder is replaced by
                // the configured path and the backslash and file name are kept. For example,
                // C:\imgs\a.png with setting D:\out becomes D:\out\a.png.
                path = config.ConfigMy.GetSettings().Path + path.Substring(path.LastIndexOf("\\"));
            }

            // A result counts as existing when a file named after the image path plus
            // "-文稿-识别结果.doc" is present.
            if (File.Exists(path + "-文稿-识别结果.doc"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 显示进度
        /// </summary>
        private void ShowProgress(object sender, EventArgs e)
        {
            // times runs from 0 to 9. The elapsed time only grows during the Loaded and S2Ting
            // states. For example, 10 ticks of 100 ms add one second.
            times++;
            if (times >= 10)
            {
                times = 0;
                if (_status == S2TStatus.Loaded || _status == S2TStatus.S2Ting)
                {
                    _PassedTS = _PassedTS.Add(System.TimeSpan.FromSeconds(1));
                }
            }

            // The tick already runs on the UI thread. Drawing is still queued at SystemIdle, and
            // the lambda reads the times field when it runs, not when it is queued.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                DoShowProgress(times);
            }), System.Windows.Threading.DispatcherPriority.SystemIdle);
        }

        /// <summary>
        /// 显示进度细节
        /// </summary>
        /// <param name="times">计时次数</param>
        private void DoShowProgress(int times)
        {
            // msgOut is always empty here, so msg is just the elapsed-time text unless a status
            // below replaces it.
            string msgOut = "";

            string msg = string.Format("已经识别时间：{0}{1}", _PassedTS.ToString(@"hh\:mm\:ss"), msgOut);

            // Widths are laid out on a 600-wide strip with 24 padding on each side, which gives
            // 552 usable. progressBgImg is the unfilled track and progressImg the filled part.
            // num1Img to num4Img switch from gray to blue as steps are reached.
            double maxWidth = 600;

            // Within this file, _status is set to Init (file chosen), S2Ting (run started) and
            // S2Ted (run finished). LoadingFile is only the initial value, and ChangeFile and
            // Loaded are never assigned here.
            switch (_status)
            {
                case S2TStatus.Init:

                    progressBgImg.Margin = new Thickness(24, 0, 0, 0);
                    progressBgImg.Width = maxWidth - 48;

                    progressImg.Width = (0);

                    num1Img.Source = new BitmapImage(new Uri("/Skin/num/gray1.jpg", UriKind.Relative));

                    num2Img.Source = new BitmapImage(new Uri("/Skin/num/gray2.jpg", UriKind.Relative));

                    num3Img.Source = new BitmapImage(new Uri("/Skin/num/gray3.jpg", UriKind.Relative));

                    num4Img.Source = new BitmapImage(new Uri("/Skin/num/gray4.jpg", UriKind.Relative));
                    break;
                // For ChangeFile, LoadingFile and Loaded, the track starts at 200 and is 352 wide,
                // and the fill is 152 wide: one third done.
                case S2TStatus.ChangeFile:

                    progressBgImg.Margin = new Thickness(maxWidth / 3, 0, 0, 0);
                    progressBgImg.Width = (maxWidth / 3 * 2) - 48;

                    progressImg.Width = (maxWidth / 3) - 48;

                    num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));

                    break;
                case S2TStatus.LoadingFile:
                    msg = "正在加载文件";

                    progressBgImg.Margin = new Thickness(maxWidth / 3, 0, 0, 0);
                    progressBgImg.Width = (maxWidth / 3 * 2) - 48;

                    progressImg.Width = (maxWidth / 3) - 48;

                    num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                    break;
                case S2TStatus.Loaded:

                    progressBgImg.Margin = new Thickness(maxWidth / 3, 0, 0, 0);
                    progressBgImg.Width = (maxWidth / 3 * 2) - 48;

                    progressImg.Width = (maxWidth / 3) - 48;

                    num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));

                    num2Img.Source = new BitmapImage(new Uri("/Skin/num/blue2.jpg", UriKind.Relative));
                    break;
                // The fill spans the full 552 and the track collapses to 0.
                case S2TStatus.S2Ting:

                    progressBgImg.Width = (0);

                    progressImg.Width = (maxWidth - 48);

                    num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));

                    num2Img.Source = new BitmapImage(new Uri("/Skin/num/blue2.jpg", UriKind.Relative));

                    num3Img.Source = new BitmapImage(new Uri("/Skin/num/blue3.jpg", UriKind.Relative));
                    break;
                case S2TStatus.S2Ted:

                    progressBgImg.Width = (0);
                    progressImg.Width = (maxWidth - 48);
                    num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));

                    num2Img.Source = new BitmapImage(new Uri("/Skin/num/blue2.jpg", UriKind.Relative));

                    num3Img.Source = new BitmapImage(new Uri("/Skin/num/blue3.jpg", UriKind.Relative));

                    num4Img.Source = new BitmapImage(new Uri("/Skin/num/blue4.jpg", UriKind.Relative));

                    // The timer stops here, so the tick that first sees S2Ted draws the completion
                    // state and no later tick overwrites it.
                    if (dispatcherTimer != null)
                    {
                        dispatcherTimer.Stop();

                        dispatcherTimer = null;
                    }

                    // The "c" format gives text like 00:01:05.
                    msg = string.Format("识别完成  实际转写时间：{0}", _PassedTS.ToString("c"));

                    break;
            }

            msgTb.Text = msg;

            // The bar slides right by 3 for each tick, from 24 to 51, which gives a moving effect
            // within the current step.
            progressImg.Margin = new Thickness(24 + times * 3, 0, 0, 0);
        }

        /// <summary>
        /// 翻译所有的文件
        /// </summary>
        private void forTranslate()
        {
            // Runs on the worker thread and processes files one at a time. The grid refresh is
            // queued before and after each file, so the grid shows the in-progress status and then
            // the finished status.
            _status = S2TStatus.S2Ting;

            foreach (var item in _li)
            {
                refreshDataGrid();

                forTranslateOne(item);

                refreshDataGrid();
            }

            _status = S2TStatus.S2Ted;
        }

        /// <summary>
        /// 刷新dataGrid
        /// </summary>
        private void refreshDataGrid()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                dataGrid.Items.Refresh();
            }), System.Windows.Threading.DispatcherPriority.SystemIdle);
        }

        /// <summary>
        /// 翻译一个文件
        /// </summary>
        /// <param name="vfi"></param>
        private void forTranslateOne(VoiceFileInfo vfi)
        {
            // Set on the worker thread. The grid shows it only after the queued Items.Refresh
            // runs.
            vfi.Status = ("识别中...");

            //vfi.Path 图片文件的存放路径
            //以下代码获取的是  识别后的 文本  存放在 strResult

            String strResult = String.Empty;

            if ("Printedtext".Equals(ocrType))
            {
                strResult = DazzleUI2.Demo.ifly.ocr.OcrGeneralRequest.Headers(vfi.Path);
            }
            else if ("Handwriting".Equals(ocrType))
            {
                strResult = DazzleUI2.Demo.ifly.ocr.OcrHandwritingRequest.Request(vfi.Path);
            }

            // The same parse step is used for both recognition modes.
            DazzleUI2.Demo.ifly.ocr.model.Data data = DazzleUI2.Demo.ifly.ocr.IFlyOcrUtil.parse(strResult);

            // In "One" mode the first entry creates the output under the first image's path, and
            // every later entry appends to that same output. The combined result is therefore
            // named after the first image.
            if ("One".Equals(saveType))
            {
                if (vfi.Equals(_li.ElementAt(0)))
                {
                    UIShell.WpfShellPlugin.OperateSaveFile.save2File(_li.ElementAt(0).Path, data.dataStr);
                }
                else
                {
                    UIShell.WpfShellPlugin.OperateSaveFile.append2File(_li.ElementAt(0).Path, data.dataStr);
                }
            }
            else if ("Multiple".Equals(saveType))
            {
                // In "Multiple" mode each image's text is saved under its own path.
                UIShell.WpfShellPlugin.OperateSaveFile.save2File(vfi.Path, data.dataStr);
            }
            vfi.Status = ("识别完成");
        }

        /// <summary>
        /// 选择本地文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chooseFileBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only png, jpg and bmp files are offered. A null return means the dialog was
            // cancelled and the current list is kept.
            string[] fileDirs = CommonTools.chooseFile("Image files|*.png;*.jpg;*.bmp");

            if (fileDirs == null)
            {
                return;
            }

            if (fileDirs.Length > 100)
            {
                MessageBox.Show("一次最大能选择100个文件");

                return;
            }

            // For an unregistered copy this clears the current list before refusing a multi-file
            // pick.
            if (!Properties.Settings.Default.isRegistered && fileDirs.Count() > 1)
            {
                _li.Clear();

                MessageBox.Show("未注册版一次只能选择一个文件");

                return;
            }

            // The same trial limit as in translateBtn_Click, so an unregistered user cannot even
            // load a file once the limit is used up.
            if (!Properties.Settings.Default.isRegistered && Properties.Settings.Default.s2tNum > 6)
            {
                _li.Clear();

                MessageBoxResult result = MessageBox.Show("未注册版最多只能试用7次", "请先注册", MessageBoxButton.OKCancel);

                if (result.Equals(MessageBoxResult.OK))
                {
                    (Window.GetWindow(this) as MainWindow).Register();
                }

                return;
            }
            try
            {
                // A new pick replaces the list rather than adding to it.
                _li.Clear();

                foreach (var fileDir in fileDirs)
                {
                    var item = new VoiceFileInfo();

                    item.Path = fileDir;
                    item.Status = ("新添加");
                    // The display name is the text after the last backslash.
                    item.Name = item.Path.Substring(item.Path.LastIndexOf("\\") + 1);

                    item.tempPath = item.Path;

                    _li.Add(item);
                }

                // Resets the progress state, draws the all-gray strip once, and then hides it
                // until the next run.
                _status = S2TStatus.Init;
                _PassedTS = TimeSpan.Zero;

                DoShowProgress(0);

                this.progressGrid.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                // Shows the error and tries to open a help page on the product website. Failures
                // to open the page are ignored, and the grid is not rebound.
                MessageBox.Show(string.Format("Not a supported input file ({0})", ex.Message));

                try
                {
                    System.Diagnostics.Process.Start(App.getMyWebsite() + "/notsupport.html");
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
        /// 查看图片文件存放文件夹
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void openFolderBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses the grid's first row and the same output-folder mapping as isExist. The
                // containing folder is opened through the shell.
                if (dataGrid.HasItems)
                {
                    string path = ((VoiceFileInfo)dataGrid.Items.GetItemAt(0)).Path;

                    if (config.ConfigMy.GetSettings().Myself)
                    {
                        path = config.ConfigMy.GetSettings().Path + path.Substring(path.LastIndexOf("\\"));
                    }

                    FileInfo fi = new FileInfo(path);
                    System.Diagnostics.Process.Start(fi.DirectoryName);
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
        /// 打开图片文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void playBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Falls back to the first row when nothing is selected. With an empty grid vfi
                // stays null, and the resulting exception is only written to the console.
                VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                if (vfi == null)
                {
                    dataGrid.SelectedIndex = (0);
                    vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                }

                // Opens the image with the program the system associates with its type.
                System.Diagnostics.Process.Start(vfi.Path);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// 显示识别结果文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void openDocBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                if (vfi == null)
                {
                    dataGrid.SelectedIndex = (0);
                    vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                }

                // Maps the selected image to its result file the same way isExist does, and opens
                // it only if it exists.
                string path = vfi.Path;

                if (config.ConfigMy.GetSettings().Myself)
                {
                    path = config.ConfigMy.GetSettings().Path + path.Substring(path.LastIndexOf("\\"));
                }

                string tempFile = path + "-文稿-识别结果.doc";

                if (File.Exists(tempFile))
                {
                    System.Diagnostics.Process.Start(tempFile);
                }
                else
                {
                    MessageBox.Show("不存在该图片文件对应的识别结果");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// 编辑文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void editBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                // Falls back to the first row. The second null check then handles an empty grid.
                if (vfi == null)
                {
                    dataGrid.SelectedIndex = (0);
                    vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                }

                if (vfi == null)
                {
                    MessageBox.Show("没有录音文件");
                    return;
                }

                // The editor opens modally for the selected entry.
                EditWindow ew = new EditWindow(vfi);
                ew.ShowDialog();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each of these four handlers only assigns a string. The strings must match the
        /// comparisons in forTranslateOne and OnMainWindowClosedOcr exactly.
        /// </summary>
        private void HandwritingBtn_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                ocrType = "Handwriting";
            }
            catch
            {
            }
        }

        private void PrintedtextBtn_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                ocrType = "Printedtext";
            }
            catch
            {

            }
        }

        private void MultipleBtn_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                saveType = "Multiple";
            }
            catch
            {

            }
        }

        private void OneBtn_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                saveType = "One";
            }
            catch
            {

            }
        }
    }
}
