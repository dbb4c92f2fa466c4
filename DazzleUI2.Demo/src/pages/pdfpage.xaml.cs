/*
 * Drives a WPF page that converts selected PDF files into docx, doc, txt or xlsx results. It does
 * this either by splitting and format-converting each file, or by rendering pages to images and
 * passing each image through an OCR request. The user picks files into _li, which the data grid
 * shows. translateBtn_Click checks the trial and registration limits, disables the option buttons,
 * starts a 100 ms DispatcherTimer and runs forTranslate on a background delegate. forTranslate
 * passes each file to forTranslateOne while the shared _status and _PassedTS feed the timer's
 * progress display, which stops itself once _status reaches S2Ted. The strings pdfType and
 * saveType pick the pipeline, the merge routine and the output name; they are saved to pdf.json on
 * a messenger message and restored at construction.
 */
using DazzleUI2.Demo.config;
using DazzleUI2.Demo.ifly.ocr;
using DazzleUI2.Demo.ifly.ocr.model;
using DazzleUI2.Demo.Model;
using DazzleUI2.Demo.util;
using DazzleUI2.Demo.window;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Spire.Pdf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using system.convert;
using UIShell.WpfShellPlugin;
using Util;
using WpfSplit;

namespace DazzleUI2.Demo.pages
{
    /// <summary>
    /// PdfPage.xaml 的交互逻辑
    /// </summary>
    public partial class PdfPage : Page
    {
        /// <summary>
        /// Files queued for conversion; the data grid is bound to this collection, and both the
        /// batch loop and the saved state read it.
        /// </summary>
        private ObservableCollection<VoiceFileInfo> _li = new ObservableCollection<VoiceFileInfo>();
        /// <summary>
        /// Conversion stage shared between the background batch (which writes it) and the timer's
        /// progress display (which reads it); elapsed time only grows while it is Loaded or S2Ting.
        /// </summary>
        private S2TStatus _status = S2TStatus.LoadingFile;
        /// <summary>
        /// Elapsed conversion time shown on the page, advanced one second per ten timer ticks and
        /// reset at the start of each conversion and each new file selection.
        /// </summary>
        private TimeSpan _PassedTS = TimeSpan.Zero;
        /// <summary>
        /// 转换任务计时器
        /// </summary>
        DispatcherTimer dispatcherTimer;
        /// <summary>
        ///  dispatcherTimer 频度
        /// </summary>
        int times;
        /// <summary>
        /// Restoring state after InitializeComponent matters because Remember sets IsChecked on
        /// buttons and rebinds the data grid, which must exist by then.
        /// </summary>
        public PdfPage()
        {
            InitializeComponent();
            // Registers OnMainWindowClosedPdf for int messages carrying the key
            // MainWindowClosedPdf, so the page writes its options and file list to pdf.json when
            // such a message is sent.
            sing_broadcast.Messenger.Default.Register<int>(1, OnMainWindowClosedPdf, "MainWindowClosedPdf");
            Remember();
        }
        /// <summary>
        /// 记得上一次转换的文件
        /// </summary>
        private void Remember()
        {
            // Any failure, such as a missing or malformed pdf.json or a saved model whose li list
            // is null, is swallowed, leaving whatever options and rows were set before the
            // exception.
            try
            {               
                string rmstr = JsonFileHelper.Read(AppDomain.CurrentDomain.BaseDirectory + "pdf.json");
                RememberModel rm = Newtonsoft.Json.JsonConvert.DeserializeObject<RememberModel>(rmstr);
                // Both indexes default to 0 when nothing was saved, which selects CommonBtn
                // ("common") and OneBtn ("docx").
                int index = 0;
                int index2 = 0;
                if (rm != null)
                {
                    index = rm.index;
                    index2 = rm.index2;
                }
                switch (index)
                {
                    case 0:
                        CommonBtn.IsChecked = true;
                        // The Checked handler is called directly with null arguments so that
                        // pdfType is set from the restored index regardless of whether changing
                        // IsChecked raises the event; index 1 sets "img".
                        HandwritingBtn_Checked(null, null);
                        break;
                    case 1:
                        ImgBtn.IsChecked = true;
                        PrintedtextBtn_Checked(null, null);
                        break;
                }
                // The index2 mapping matches OnMainWindowClosedPdf: 0 docx, 1 doc, 2 txt, 3 xlsx;
                // any other value leaves saveType at its field default.
                switch (index2)
                {
                    case 0:
                        OneBtn.IsChecked = true;
                        OneBtn_Checked(null,null);
                        break;
                    case 1:
                        MultipleBtn.IsChecked = true;
                        MultipleBtn_Checked(null, null);
                        break;
                    case 2:
                        pptBtn.IsChecked = true;
                        pptBtn_Checked(null, null);
                        break;
                    case 3:
                        excelBtn.IsChecked = true;
                        excelBtn_Checked(null, null);
                        break;
                }
                // With no saved model the option defaults above still apply, but there is no file
                // list to restore.
                if (rm == null)
                {
                    return;
                }
                foreach (var v in rm.li)
                {
                    _li.Add(v);
                }
                // Clearing ItemsSource before reassigning it forces the grid to rebind to _li.
                dataGrid.ItemsSource = null;
                dataGrid.ItemsSource = _li;
            }
            catch
            {

            }
        }
        /// <summary>
        /// 主窗口关闭时添加
        /// </summary>
        /// <param name="obj"></param>
        private void OnMainWindowClosedPdf(int obj)
        {
            // Exceptions while building or writing the state are swallowed, so a failed save
            // leaves the previous pdf.json in place.
            try
            {
                RememberModel rm = new RememberModel();
                // Any pdfType other than "common" is stored as 1, which Remember maps back to
                // ImgBtn and "img".
                if ("common".Equals(pdfType))
                {
                    rm.index = 0;
                }
                else
                {
                    rm.index = 1;
                }
                if ("docx".Equals(saveType))
                {
                    rm.index2 = 0;
                }
                else if ("doc".Equals(saveType))
                {
                    rm.index2 = 1;
                }
                else if ("txt".Equals(saveType))
                {
                    rm.index2 = 2;
                }
                else if ("xlsx".Equals(saveType))
                {
                    rm.index2 = 3;
                }
                // _li is copied into a plain List so the serialized model holds the rows as they
                // were when the message arrived.
                List<VoiceFileInfo> li = new List<VoiceFileInfo>();
                li.AddRange(_li);
                rm.li = li;
                string rmstr = Newtonsoft.Json.JsonConvert.SerializeObject(rm);
                JsonFileHelper.Write(AppDomain.CurrentDomain.BaseDirectory + "pdf.json", rmstr);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Starts a conversion of every queued file. The checks run in order: something is queued,
        /// an unregistered copy has one file and fewer than 7 recorded uses, a registered code
        /// still verifies for a plan that allows this feature, and the user accepts overwriting an
        /// existing result.
        /// </summary>
        private void translateBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_li.Count < 1)
            {
                MessageBox.Show("请选择需要转换的文件");
                return;
            }
            // With s2tNum counted from 0, the test > 6 lets an unregistered copy run while the
            // count is 0 through 6, that is seven conversions, before blocking.
            if (!Properties.Settings.Default.isRegistered && _li.Count() > 1)
            {
                MessageBox.Show("未注册版一次只能选择一个文件");
                return;
            }
            if (!Properties.Settings.Default.isRegistered && Properties.Settings.Default.s2tNum > 6)
            {
                _li.Clear();
                MessageBoxResult mr = MessageBox.Show("未注册版最多只能试用7次", "请先注册", MessageBoxButton.OKCancel);
                if (mr.Equals(MessageBoxResult.OK))
                {
                    (Window.GetWindow(this) as MainWindow).Register();
                }
                return;
            }
            if (Properties.Settings.Default.isRegistered)
            {
                // Verification returns a string that is tested only by substring: it must contain
                // "success", must not carry the online-edition marker after its first character,
                // and must name one of the two plan tiers.
                string qx = OperateHttpWeb.Verification(Properties.Settings.Default.RegisterCode);
                if (qx.IndexOf("success") == -1)
                {
                    MessageBox.Show("您已经退出登录，请重新注册");
                    return;
                }
                if (qx.IndexOf("S2T在线") > 0)
                {
                    MessageBox.Show("在线版只能使用在线转写功能");
                    return;
                }
                if (qx.IndexOf("基础版") == -1 && qx.IndexOf("高级版") == -1)
                {
                    MessageBox.Show("该功能需要开通会员");
                    OpenVipWindow w = new OpenVipWindow();
                    w.ShowDialog();
                    return;
                }
            }
            // isExist only looks at the first queued file, so the overwrite prompt reflects that
            // file alone.
            if (isExist())
            {
                MessageBoxResult mr = MessageBox.Show("已存在该文件的转写结果，是否重新转换?", "是否重新转换", MessageBoxButton.YesNo);
                if (mr.Equals(MessageBoxResult.No))
                {
                    return;
                }
            }
            // Every button that could change _li, pdfType or saveType is disabled while the
            // background batch reads them; they are re-enabled by the final dispatcher callback.
            chooseFileBtn.IsEnabled = false;
            translateBtn.IsEnabled = false;
            CommonBtn.IsEnabled = false;
            ImgBtn.IsEnabled = false;
            OneBtn.IsEnabled = false;
            MultipleBtn.IsEnabled = false;
            pptBtn.IsEnabled = false;
            excelBtn.IsEnabled = false;

            msgTb.Visibility = Visibility.Visible;
            msgTb.Text = "...";
            progressGrid.Visibility = Visibility.Visible;
            // 每次转换从零计时
            _PassedTS = TimeSpan.Zero;
            //能与UI线程一起工作的Timer，该连接速度会慢一些 
            dispatcherTimer = new DispatcherTimer(DispatcherPriority.Render);
            dispatcherTimer.Tick += new EventHandler(ShowProgress);
            // 属性Interval以毫秒为单位，指定Tick事件的发生间隔
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            //将dispatcherTimer的Enabled属性设置为true来启动计时器。
            dispatcherTimer.IsEnabled = true;
            //需要重复执行，就调用dispatcherTimer.Start();
            dispatcherTimer.Start();
            // The delegate runs on a thread pool thread through BeginInvoke, so UI changes inside
            // it are posted back through the Dispatcher.
            Action ac = new Action(() =>
            {
                try
                {
                    forTranslate();
                }
                catch (Exception ex)
                {
                    // On failure the timer is stopped and the error shown on the UI thread; the
                    // re-enable block below is still queued afterwards, so the buttons come back
                    // in both cases.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        dispatcherTimer.Stop();
                        dispatcherTimer = null;
                        MessageBox.Show("出错了。" + ex.Message);
                        return;
                    }), System.Windows.Threading.DispatcherPriority.SystemIdle);
                }
                // Posted at SystemIdle so it runs after pending UI work; it re-enables the
                // controls and counts one more use in s2tNum, persisted with Save, whether or not
                // the batch succeeded.
                this.Dispatcher.BeginInvoke(new Action(() =>
               {
                   chooseFileBtn.IsEnabled = true;
                   translateBtn.IsEnabled = true;
                   CommonBtn.IsEnabled = true;
                   ImgBtn.IsEnabled = true;
                    OneBtn.IsEnabled = true;
                    MultipleBtn.IsEnabled = true;
                   pptBtn.IsEnabled = true;
                   excelBtn.IsEnabled = true;
                   Properties.Settings.Default.s2tNum += 1;
                   Properties.Settings.Default.Save();
               }), System.Windows.Threading.DispatcherPriority.SystemIdle);
            });
            ac.BeginInvoke(null, null);
        }
        /// <summary>
        /// 判断是否已存在转换结果
        /// </summary>
        /// <returns></returns>
        private bool isExist()
        {
            // Throws if _li is empty; translateBtn_Click only calls this after checking that _li
            // has at least one item.
            VoiceFileInfo vfi = _li.ElementAt(0);
            string resultfile = null;
            string filename = vfi.Path;
            if (ConfigMy.GetSettings().Myself)
            {
                // When the Myself setting is on, results go to the configured folder. Substring
                // from the last backslash keeps that backslash, so C:\a\b.pdf with Path D:\out
                // becomes D:\out\b.pdf.
                filename = ConfigMy.GetSettings().Path + filename.Substring(filename.LastIndexOf("\\"));
            }
            if ("docx".Equals(saveType))
            {
                resultfile = filename + "-文稿-转换结果.docx";
            }
            else if ("doc".Equals(saveType))
            {
                resultfile = filename + "-文稿-转换结果.doc";
            }

            else if ("txt".Equals(saveType))
            {
                resultfile = filename + "-文稿-转换结果.txt";
            }
            else if ("xlsx".Equals(saveType))
            {
                resultfile = filename + "-文稿-转换结果.xlsx";
            }
            // An unrecognised saveType leaves resultfile null, and File.Exists returns false for
            // null, so the method reports no existing result.
            if (File.Exists(resultfile))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Runs every 100 ms; times counts 0 to 9 and resets on the tenth tick, so one second of
        /// elapsed time is added every 1 s of real time.
        /// </summary>
        private void ShowProgress(object sender, EventArgs e)
        {
            // times is a field shared with DoShowProgress, which uses it to animate the bar's
            // offset.
            times++;
            if (times >= 10)
            {
                times = 0;
                if (_status == S2TStatus.Loaded || _status == S2TStatus.S2Ting)
                {
                    _PassedTS = _PassedTS.Add(TimeSpan.FromSeconds(1));
                }
            }
            // DispatcherTimer already raises Tick on the UI thread; posting at SystemIdle defers
            // the redraw until other UI work is done.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                DoShowProgress(times);
                return;
            }), System.Windows.Threading.DispatcherPriority.SystemIdle);
        }
        /// <summary>
        /// Redraws the four-step progress indicator for the current _status with a fixed layout
        /// width of 600. Init greys all steps; the loading states light step 1 and fill a third of
        /// the bar; Loaded lights step 2; S2Ting fills the bar and lights step 3; S2Ted lights step
        /// 4 and stops the timer.
        /// </summary>
        private void DoShowProgress(int times)
        {
            string shortmsg = "";
            // shortmsg is always empty here, so the message is the label plus the elapsed time as
            // hours, minutes and seconds.
            string msg = string.Format("已经转换时间：{0}{1}", _PassedTS.ToString("hh\\:mm\\:ss"), shortmsg);
            double width = 600;
            switch (_status)
            {
                case S2TStatus.Init:
                    progressBgImg.Margin = new Thickness(24, 0, 0, 0);
                    progressBgImg.Width = width - 48;
                    progressImg.Width = 0;
                    num1Img.Source = new BitmapImage(new Uri("/Skin/num/gray1.jpg", UriKind.Relative));
                    num2Img.Source = new BitmapImage(new Uri("/Skin/num/gray2.jpg", UriKind.Relative));
                    num3Img.Source = new BitmapImage(new Uri("/Skin/num/gray3.jpg", UriKind.Relative));
                    num4Img.Source = new BitmapImage(new Uri("/Skin/num/gray4.jpg", UriKind.Relative));
                    break;
                case S2TStatus.ChangeFile:                    
                    progressBgImg.Margin = new Thickness(width / 3, 0, 0, 0);
                    // With width 600 the background starts at 200 and is 352 wide, while the
                    // filled part is 152 wide.
                    progressBgImg.Width = width / 3 * 2 - 48;
                    progressImg.Width = width / 3 - 48;
                    num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                    break;
                case S2TStatus.LoadingFile:
                    msg = "正在加载文件";
                    progressBgImg.Margin = new Thickness(width / 3, 0, 0, 0);
                    progressBgImg.Width = width / 3 * 2 - 48;
                    progressImg.Width = width / 3 - 48;
                    num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                    break;
                case S2TStatus.Loaded:
                    progressBgImg.Margin = new Thickness(width / 3, 0, 0, 0);
                    progressBgImg.Width = width / 3 * 2 - 48;
                    progressImg.Width = width / 3 - 48;
                    num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                    num2Img.Source = new BitmapImage(new Uri("/Skin/num/blue2.jpg", UriKind.Relative));
                    break;
                case S2TStatus.S2Ting:
                    progressBgImg.Width = 0;
                    progressImg.Width = width - 48;
                    num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                    num2Img.Source = new BitmapImage(new Uri("/Skin/num/blue2.jpg", UriKind.Relative));
                    num3Img.Source = new BitmapImage(new Uri("/Skin/num/blue3.jpg", UriKind.Relative));
                    break;
                case S2TStatus.S2Ted:
                    progressBgImg.Width = 0;
                    progressImg.Width = width - 48;
                    num1Img.Source = new BitmapImage(new Uri("/Skin/num/blue1.jpg", UriKind.Relative));
                    num2Img.Source = new BitmapImage(new Uri("/Skin/num/blue2.jpg", UriKind.Relative));
                    num3Img.Source = new BitmapImage(new Uri("/Skin/num/blue3.jpg", UriKind.Relative));
                    num4Img.Source = new BitmapImage(new Uri("/Skin/num/blue4.jpg", UriKind.Relative));
                    // Stopping and clearing the timer here ends the ticks once the batch has set
                    // S2Ted; the null check covers a timer already cleared by the error path.
                    if (dispatcherTimer != null)
                    {
                        dispatcherTimer.Stop();
                        dispatcherTimer = null;
                    }
                    // The "c" format is the constant TimeSpan form, for example 00:01:05.
                    msg = string.Format("转换完成  实际转换时间：{0}", _PassedTS.ToString("c"));
                    break;
            }
            msgTb.Text = msg;
            // The progress bar's left edge moves by 3 pixels per tick, from 24 to 51, and jumps
            // back when times resets.
            progressImg.Margin = new Thickness(24 + times * 3, 0, 0, 0);
        }
        /// <summary>
        /// Runs on the background thread. It sets _status to S2Ting for the whole batch and S2Ted
        /// at the end, which the next timer tick turns into the final message and the timer stop.
        /// </summary>
        private void forTranslate()
        {
            _status = S2TStatus.S2Ting;
            foreach (VoiceFileInfo vfi in _li)
            {
                // vfi.Status is changed off the UI thread, so the grid is refreshed before and
                // after each file to pick up the new status text.
                refreshDataGrid();
                try
                {
                    forTranslateOne(vfi);
                }
                catch (Exception ex)
                {
                    // A file that fails is marked as failed, and the batch goes on with the next one.
                    vfi.Status = "转换失败";
                    Console.WriteLine(ex.Message);
                }
                refreshDataGrid();
            }
            _status = S2TStatus.S2Ted;
        }
        /// <summary>
        /// 强制刷新界面
        /// </summary>
        private void refreshDataGrid()
        {
            // Items.Refresh is posted to the UI thread because this is called from the background
            // batch.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                dataGrid.Items.Refresh();
                return;
            }), System.Windows.Threading.DispatcherPriority.SystemIdle);
        }
        /// <summary>
        /// Converts one PDF in four steps: work out the result name and format from saveType, split
        /// the PDF into page chunks in a temp folder, then either convert and merge the chunks
        /// ("common") or render them to images and OCR each image into the result ("img"), and
        /// finally delete the temp folder. Any exception propagates to forTranslate, which marks
        /// the file as failed.
        /// </summary>
        private void forTranslateOne(VoiceFileInfo vfi)
        {
            string ssourceFilePath = vfi.Path;
            if (ConfigMy.GetSettings().Myself)
            {
                ssourceFilePath = ConfigMy.GetSettings().Path + ssourceFilePath.Substring(ssourceFilePath.LastIndexOf("\\"));
            }
            vfi.Status = "转换中...";
            // docx is the fallback when saveType matches none of the four values.
            FileFormat ff = FileFormat.Docx;
            string resultfile = ssourceFilePath + "-文稿-转换结果.docx";
            if ("docx".Equals(saveType))
            {
                resultfile = ssourceFilePath + "-文稿-转换结果.docx";
                ff = FileFormat.Docx;
            }
            else if ("doc".Equals(saveType))
            {
                resultfile = ssourceFilePath + "-文稿-转换结果.doc";
                ff = FileFormat.Doc;
            }
            else if ("txt".Equals(saveType))
            {
                resultfile = ssourceFilePath + "-文稿-转换结果.txt";
                ff = FileFormat.Txt;
            }
            else if ("xlsx".Equals(saveType))
            {
                resultfile = ssourceFilePath + "-文稿-转换结果.xlsx";
                ff = FileFormat.XLSX;
            }
            // Page count and splitting use the original vfi.Path, while the result name uses the
            // possibly redirected path above.
            int PageCounts = PdfUtil.PageCount(vfi.Path);
            List<string> toPaths = null;
            int fileNum = 1;
            // The cache folder is the file name without its extension under a temp subfolder, so
            // a.pdf uses ...\temp\temp\a; a name with no dot makes Substring throw, which fails
            // this file.
            string cachePath = Path.Combine(Path.GetTempPath(), "temp", vfi.Name.Substring(0, vfi.Name.LastIndexOf(".")));
            createCacheDir(cachePath, out toPaths, out fileNum, PageCounts);
            //第一步：切分
            PdfUtil.SplitterPdf(vfi.Path, toPaths, fileNum, PageCounts);
            if ("common".Equals(pdfType))
            {
                //新增一个集合，用来存放转换成功的文件名称
                List<string> converterFileName = new List<string>();
                //第二步：转换
                foreach (string s in toPaths)
                {
                    // The extension after the last dot is replaced with saveType, so ...\0.pdf
                    // becomes ...\0.docx next to its chunk.
                    int Index = s.LastIndexOf(".") + 1;//取得最后一个点的位置
                    string convFileName = s.Substring(0, Index) + saveType;//重写文件名称
                    PdfUtil.ConvertFormat(s, convFileName, ff);
                    converterFileName.Add(convFileName);
                }
                //第三步：合并
                merget(converterFileName, resultfile);
            }
            else if ("img".Equals(pdfType))
            {
                // Images are gathered from every chunk in order; the chunk index i is passed to
                // Pdf2Img with each chunk.
                List<string> allimgs = new List<string>();
                for (int i = 0; i < toPaths.Count; i++)
                {
                    List<string> imgs = PdfUtil.Pdf2Img(toPaths.ElementAt(i), i);
                    allimgs.AddRange(imgs);
                }
                //删除已存在文件和创建为一个新的文件
                OperateSaveFile.CreateFile(resultfile);
                foreach (string img in allimgs)
                {
                    Data data = IFlyOcrUtil.parse(OcrGeneralRequest.Headers(img));
                    OperateSaveFile.AppendPage2File(resultfile, data.dataStr);
                }

            }

            //最后：清理缓存文件夹                 
            deleteCacheDir(cachePath);
            // Only set when every step above has succeeded; otherwise forTranslate overwrites it
            // with the failure status.
            vfi.Status = "转换完成";
        }
        /// <summary>
        /// 转换完成将删除文件夹，不区分类型
        /// </summary>
        /// <param name="cachePath"></param>
        private void deleteCacheDir(string cachePath)
        {
            //如果存在就删除
            if (Directory.Exists(cachePath))
            {
                // Recursive delete removes the chunk PDFs, converted chunks and images together.
                Directory.Delete(cachePath, true);
            }
        }
        /// <summary>
        /// Prepares an empty cache folder and the chunk paths 0.pdf, 1.pdf and so on. fileNum is
        /// the page count divided by ConfigMy.pdf2wordPages, rounded up: with 25 pages and a chunk
        /// size of 10 it is 2 plus 1 for the remaining 5, giving three paths. Zero pages yields no
        /// paths.
        /// </summary>
        private void createCacheDir(string cachePath, out List<string> toPaths, out int fileNum, int pages)
        {
            //如果存在就删除
            deleteCacheDir(cachePath);
            //重新创建
            if (!Directory.Exists(cachePath))
            {
                Directory.CreateDirectory(cachePath);
            }
            //用来存放临时文件的路径
            toPaths = new List<string>();
            //计算文件总数
            int num = pages / ConfigMy.pdf2wordPages;
            if (pages % ConfigMy.pdf2wordPages > 0)
            {
                num += 1;
            }
            fileNum = num;
            for (int i = 0; i < num; i++)
            {
                string tempName = Path.Combine(cachePath, $"{i}.pdf");
                toPaths.Add(tempName);
            }
        }
        /// <summary>
        /// 按保存类型合并转换后的文件
        /// </summary>
        /// <param name="paths">待合并的绝对路径集合</param>
        /// <param name="toPath">生成的的绝对路径</param>
        private void merget(List<string> paths, string toPath)
        {
            // Chooses the merge routine by saveType; an unrecognised value merges nothing.
            if ("docx".Equals(saveType))
            {
                mergeDocX(paths, toPath);
            }
            else if ("doc".Equals(saveType))
            {
                mergeDoc(paths, toPath);
            }
            else if ("txt".Equals(saveType))
            {
                TxtUtil.merget(paths, toPath);
            }
            else if ("xlsx".Equals(saveType))
            {
                mergeExcel(paths, toPath);
            }
        }
        /// <summary>
        /// 选择要转写的文件按钮
        /// </summary>
        private void chooseFileBtn_Click(object sender, RoutedEventArgs e)
        {
            // A null result ends the handler without touching the current list.
            string[] li = CommonTools.chooseFile("pdf files|*.pdf");
            if (li == null)
            {
                return;
            }
            // The size limit and the unregistered checks run before _li is cleared, so a rejected
            // selection of over 100 files keeps the previous list, while the unregistered checks
            // empty it.
            if (li.Length > 100)
            {
                MessageBox.Show("一次最大能选择100个文件");
                return;
            }
            if (!Properties.Settings.Default.isRegistered && li.Count() > 1)
            {
                _li.Clear();
                MessageBox.Show("未注册版一次只能选择一个文件");
                return;
            }
            if (!Properties.Settings.Default.isRegistered && Properties.Settings.Default.s2tNum > 6)
            {
                _li.Clear();
                MessageBoxResult mr = MessageBox.Show("未注册版最多只能试用7次", "请先注册", MessageBoxButton.OKCancel);
                if (mr.Equals(MessageBoxResult.OK))
                {
                    (Window.GetWindow(this) as MainWindow).Register();
                }
                return;
            }
            try
            {
                _li.Clear();
                foreach (string s in li)
                {
                    VoiceFileInfo vfi = new VoiceFileInfo();
                    vfi.Path = s;
                    vfi.Status = "新添加";
                    // The display name is the text after the last backslash, for example b.pdf
                    // from C:\a\b.pdf.
                    vfi.Name = vfi.Path.Substring(vfi.Path.LastIndexOf("\\") + 1);
                    vfi.tempPath = s;
                    _li.Add(vfi);
                }

                // A new selection resets the stage and elapsed time and redraws the indicator with
                // times 0 before hiding it.
                _status = S2TStatus.Init;
                _PassedTS = TimeSpan.Zero;
                DoShowProgress(0);
                progressGrid.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                // If building the rows throws, the user is told and a help page on the
                // application's website is opened; a failure to start that page is ignored.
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
        #region 文件合并
        /// <summary>
        /// 按照绝对文件路径集合合并docx文件
        /// </summary>
        /// <param name="paths">待合并的绝对路径集合</param>
        /// <param name="toPath">生成的的绝对路径</param>
        private void mergeDocX(List<string> paths, string toPath)
        {
            // Throws when paths is empty, because ElementAt(0) has no element; the caller treats
            // that as a failed file.
            if (paths == null)
            {
                return;
            }
            if (File.Exists(toPath))
            {
                File.Delete(toPath);
            }

            //先复制第一个文件，合并内容全部添加到这个文件上
            File.Copy(paths.ElementAt(0), toPath);

            using (WordprocessingDocument myDoc = WordprocessingDocument.Open(toPath, true))
            {
                for (int i = 1; i < paths.Count; i++)
                {
                    //将源文件数据转成AlternativeFormatImportpart  
                    string altChunkId1 = "AltChunkId1" + System.Guid.NewGuid().ToString();
                    MainDocumentPart mainPart = myDoc.MainDocumentPart;
                    AlternativeFormatImportPart chunk1 = mainPart.AddAlternativeFormatImportPart(AlternativeFormatImportPartType.WordprocessingML, altChunkId1);
                    using (FileStream fileStream = File.Open(paths.ElementAt(i), FileMode.Open))
                    {
                        chunk1.FeedData(fileStream);
                    }

                    //分页后追加转换内容
                    AltChunk altChunk1 = new AltChunk();
                    altChunk1.Id = altChunkId1;
                    // A paragraph holding a page break goes before each altChunk so every appended
                    // chunk starts on a new page.
                    Run run = new Run(new Break() { Type = BreakValues.Page });
                    DocumentFormat.OpenXml.Wordprocessing.Paragraph para = new DocumentFormat.OpenXml.Wordprocessing.Paragraph(run);
                    mainPart.Document.Body.Append(para);
                    // An altChunk only references the imported part; the word processor merges the
                    // chunk's content when it opens the file.
                    mainPart.Document.Body.Append(altChunk1);
                }

                // Saving inside the using block writes the appended body before the package is
                // closed.
                myDoc.MainDocumentPart.Document.Save();
            }
        }

        /// <summary>
        /// 按照绝对文件路径集合合并word文件
        /// </summary>
        /// <param name="paths">待合并的绝对路径集合</param>
        /// <param name="toPath">生成的的绝对路径</param>
        private void mergeDoc(List<string> paths, string toPath)
        {
            if (paths == null)
            {
                return;
            }
            // An existing result is deleted first so the merge writes a new file.
            if (File.Exists(toPath))
            {
                File.Delete(toPath);
            }
            WordClass wc = new WordClass();
            wc.InsertMerge(null, paths, toPath);
        }

        /// <summary>
        /// 按照绝对文件路径集合合并excel文件
        /// </summary>
        /// <param name="paths">待合并的绝对路径集合</param>
        /// <param name="toPath">生成的的绝对路径</param>
        private void mergeExcel(List<string> paths, string toPath)
        {
            if (paths == null)
            {
                return;
            }
            // The result is a copy of the first converted chunk only; later chunk paths are not
            // read here.
            if (File.Exists(toPath))
            {
                File.Delete(toPath);
            }
            //先复制第一个文件
            File.Copy(paths.ElementAt(0), toPath);
        }

        /// <summary>
        /// 打开文件夹
        /// </summary>
        private void openFolderBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dataGrid.HasItems)
                {
                    // The folder opened is that of the first row, using the configured output
                    // folder when Myself is on; Process.Start on a directory path opens it in the
                    // shell.
                    VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.Items.GetItemAt(0);
                    string ssourceFilePath = vfi.Path;
                    if (ConfigMy.GetSettings().Myself)
                    {
                        ssourceFilePath = ConfigMy.GetSettings().Path + ssourceFilePath.Substring(ssourceFilePath.LastIndexOf("\\"));
                    }
                    FileInfo fInfo = new FileInfo(ssourceFilePath);
                    Process.Start(fInfo.DirectoryName);
                }
                else
                {
                    MessageBox.Show("没有转换文件");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }
        #endregion

        /// <summary>
        /// 打开该pdf文件
        /// </summary>
        private void playBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no selection the first row is selected and used; if the grid is empty the
                // item is still null and the resulting exception is only written to the console.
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
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// 打开转写文本文件
        /// </summary>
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
                string ssourceFilePath = vfi.Path;
                if (ConfigMy.GetSettings().Myself)
                {
                    ssourceFilePath = ConfigMy.GetSettings().Path + ssourceFilePath.Substring(ssourceFilePath.LastIndexOf("\\"));
                }
                // The result name is built from the current saveType, so changing the output
                // option after a conversion looks for a file with the new extension.
                string resultfile = ssourceFilePath + "-文稿-转换结果." + saveType;
                if (File.Exists(resultfile))
                {
                    Process.Start(resultfile);
                }
                else
                {
                    MessageBox.Show("不存在该pdf文件对应的转换结果");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }
        /// <summary>
        /// 打开文本编辑窗口
        /// </summary>
        private void editBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                if (vfi == null)
                {
                    dataGrid.SelectedIndex = 0;
                    vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                }
                // The second null check covers an empty grid, where selecting index 0 selects
                // nothing.
                if (vfi == null)
                {
                    MessageBox.Show("没有录音文件");
                    return;
                }
                EditWindow win = new EditWindow(vfi);
                win.ShowDialog();
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// pdfType is "common" or "img" and saveType one of "docx", "doc", "txt" or "xlsx"; both
        /// are read by the conversion, merge, result naming and saved state, and change only
        /// through the option handlers below.
        /// </summary>
        string pdfType = "common";
        string saveType = "docx";
        /// <summary>
        /// 手写体
        /// </summary>
        private void HandwritingBtn_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sets the "common" pipeline, which converts split chunks by format instead of
                // using OCR.
                pdfType = "common";
            }
            catch
            {
            }
        }
        /// <summary>
        /// 印刷体
        /// </summary>
        private void PrintedtextBtn_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Chooses the image and OCR pipeline; a current "xlsx" choice only triggers a
                // warning and is left unchanged.
                pdfType = "img";
                //选中图片格式的pdf则不能转到excel
                if ("xlsx".Equals(saveType))
                {
                    MessageBox.Show("图片pdf暂不支持转电子表格");
                }
            }
            catch
            {
            }
        }
        private void MultipleBtn_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // MultipleBtn selects "doc" output, merged through WordClass.
                saveType = "doc";
            }
            catch
            {
            }
        }

        private void OneBtn_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // OneBtn selects "docx" output, merged as altChunks.
                saveType = "docx";
            }
            catch
            {

            }
        }
        private void pptBtn_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // pptBtn selects "txt" output, merged through TxtUtil.
                saveType = "txt";
            }
            catch
            {
            }
        }

        private void excelBtn_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both branches only warn: with "img" that spreadsheets are not supported,
                // otherwise that spreadsheet conversion is limited to three pages; saveType stays
                // "xlsx" either way.
                saveType = "xlsx";
                //选中图片格式的pdf则不能转到excel
                if ("img".Equals(pdfType))
                {
                    MessageBox.Show("图片pdf暂不支持转电子表格");
                }
                else
                {
                    MessageBox.Show("目前仅支持3页内转电子表格");
                }
            }
            catch
            {
            }
        }
    }
}
