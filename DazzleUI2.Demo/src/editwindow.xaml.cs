/*
 * Runs a transcript editor for one audio file. The left pane lists subtitle segments read from an
 * SRT file in the program's temp folder, the right pane is a rich text editor, and a waveform
 * control plays the audio. Position updates from the waveform set _curIndex, which picks and
 * highlights the segment being played, and Alt shortcuts move between, replay and copy segments.
 * The editor text is saved as XAML plus a plain-text copy, every 15 seconds and on close, and is
 * reloaded from the XAML or else from the text copy. Saving also rewrites the SRT from the segment
 * controls and can copy it beside the audio.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using aliyun_api_gateway_sdk.Util;
using DazzleUI2.Demo.config;
using DazzleUI2.Demo.pages;
using DazzleUI2.Demo.util;
using DemoRichText.Model;
using Microsoft.Win32;
using UIShell.WpfShellPlugin;

namespace DazzleUI2.Demo
{
    /// <summary>
    /// EditWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditWindow : Window
    {
        /// <summary>
        /// Last playback position reported by the waveform control, which Alt+T writes into the
        /// editor as a timestamp; it is updated only while segments are loaded.
        /// </summary>
        private TimeSpan _ts = new TimeSpan(0,0,0);
        /// <summary>
        /// 音频文件信息
        /// </summary>
        private DazzleUI2.Demo.util.VoiceFileInfo vfi;
        /// <summary>
        /// 录音的结果
        /// </summary>
        private List<DataResult> _li;
        /// <summary>
        /// 当前索引
        /// </summary>
        private int _curIndex;
        /// <summary>
        /// 是否自动重听
        /// </summary>
        private bool _isRepeat;
        //自动保存定时器
        private DispatcherTimer saveDataTimer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="vfi"></param>
        public EditWindow(VoiceFileInfo vfi)
        {
            InitializeComponent();
            this.vfi = vfi;
            this.Title = vfi.Path;
            // DispatcherTimer ticks on the UI thread, so save2File can read the editor directly;
            // autosave runs from construction until Window_Closed stops it.
            this.saveDataTimer.Tick += new EventHandler(timeCycle);
            this.saveDataTimer.Interval = new TimeSpan(0, 0, 0, 15);
            saveDataTimer.Start();
        }
        /// <summary>
        /// 自动保存数据定时器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timeCycle(object sender, EventArgs e)
        {
            // An exception thrown in a timer tick is not caught anywhere else and ends the program,
            // so a failed autosave is only logged; the next tick tries again.
            try
            {
                save2File();
            }
            catch (Exception ee)
            {
                Console.WriteLine(ee.Message);
            }
        }
        /// <summary>
        /// 界面初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Segments and editor text load before the waveform; if InitContent throws,
                // InitWaveFormat is skipped and only the message is shown.
                InitContent();
                InitWaveFormat();
            }
            catch(Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
        }
        /// <summary>
        /// 初始化文本内容
        /// </summary>
        private void InitContent()
        {
            // Null means no subtitle file was found. The segment pane stays empty then, but the
            // saved edit is still loaded, so autosave does not overwrite it with an empty document.
            _li = this.ReadDataResult();
            if(_li != null)
            {
                // ShowContent is skipped when ReadDataResult found no subtitle file and returned
                // null.
                this.ShowContent();
            }
            this.ShowContentRight();
        }
        /// <summary>
        /// 加载已经编辑的内容
        /// </summary>
        private void ShowContentRight()
        {
            try
            {
                // Builds a path relative to the working directory, not the program folder: "temp"
                // plus the audio name from its last backslash, e.g. "D:\rec\a.mp3" gives
                // "temp\a.mp3". Cutting the last four characters then gives "temp\a.xaml", so a
                // three-letter extension and a backslash in the path are expected. save2File,
                // save2Txt and readFromTxt build the same name.
                string path = System.IO.Path.Combine("temp" + vfi.Path.Substring(vfi.Path.LastIndexOf("\\")));
                path = path.Substring(0, path.Length - 4) + ".xaml";
                if (string.IsNullOrEmpty(path))
                {
                    throw new ArgumentNullException();
                }
                // A missing file is raised as an exception so that the catch below falls back to
                // the plain-text copy.
                if (!File.Exists(path))
                {

                    throw new FileNotFoundException();
                }
                using (FileStream fs = File.OpenRead(path))
                {
                    TextRange textRange = new TextRange(this.Editor.Document.ContentStart, this.Editor.Document.ContentEnd);
                    string format = DataFormats.Text;
                    string ext = System.IO.Path.GetExtension(path);
                    // The name always ends in ".xaml" here, so the XAML format is used, and Load
                    // replaces the whole document.
                    if (string.Compare(ext, ".xaml", true) == 0)
                    {
                        format = DataFormats.Xaml;
                    }
                    else if (string.Compare(ext, ".temp", true) == 0)
                    {
                        format = DataFormats.Rtf;
                    }
                    textRange.Load(fs, format);
                }
            }
            catch (Exception e)
            {
                // Any failure, a missing file or unreadable XAML alike, falls back to the .txt
                // copy written by save2Txt.
                Console.WriteLine(e.Message);
                this.readFromTxt();
            }
        }
        /// <summary>
        /// 读取转写结果
        /// </summary>
        /// <returns></returns>
        private List<DataResult> ReadDataResult()
        {
            // The subtitle file is in the program's temp folder, named by the Base64-MD5 of the
            // audio path with every invalid file-name character stripped from that name only.
            // Base64 output can contain '/'. saveSrt2File and OperateSaveFile.srtPath build the
            // same name, so all three places must change together.
            StringBuilder sbd = new StringBuilder(MessageDigestUtil.Base64AndMD5(vfi.Path));
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                sbd.Replace(c.ToString(), string.Empty);
            }
            string path = AppDomain.CurrentDomain.BaseDirectory + "temp\\" + sbd.ToString() + "-字幕.srt";
            // A null return tells InitContent to build no segment controls.
            if (!File.Exists(path))
            {
                MessageBox.Show("没有可编辑的文档，该音频似乎尚未转写");
                return null;
            }
            List<DataResult> li = new List<DataResult>();
            // Each record takes exactly four lines: index, time line, one line of text, blank.
            // Text spread over several lines breaks the grouping, and a malformed time line throws
            // up to Window_Loaded, which shows the message.
            using (StreamReader sr = new StreamReader(new FileStream(path, FileMode.Open)))
            {
                string index = sr.ReadLine();
                while (index != null)
                {
                    DataResult dr = this.SerializerDR(index, sr.ReadLine(), sr.ReadLine(), sr.ReadLine());
                    li.Add(dr);
                    index = sr.ReadLine();
                }
            }
            return li;
        }
        /// <summary>
        /// 解析转写结果
        /// </summary>
        /// <param name="index"></param>
        /// <param name="timeLine"></param>
        /// <param name="textLine"></param>
        /// <param name="blankLine"></param>
        /// <returns></returns>
        private DataResult SerializerDR(string index, string timeLine, string textLine, string blankLine)
        {
            DataResult dr = new DataResult();
            // Worked example: "00:01:02,500 --> 00:01:05,000" gives Bg = 500 + (0*3600 + 1*60 +
            // 2)*1000 = 62500 ms and Ed = 65000 ms.
            int end = timeLine.IndexOf("-->");
            string bgStr = timeLine.Substring(0, end).Trim();
            if (bgStr.IndexOf(":") > -1)
            {
                // A time with colons but no comma leaves Bg unset.
                string[] bgs = bgStr.Split(',');
                if (bgs.Length > 1)
                {
                    int bg = int.Parse(bgs[1]);
                    string[] bgs0 = bgs[0].Split(':');
                    bg = bg + (int.Parse(bgs0[0]) * 60 * 60 + int.Parse(bgs0[1]) * 60 + int.Parse(bgs0[2])) * 1000;
                    dr.Bg = bg;
                }
            }
            else
            {
                // A time without colons is read as a bare millisecond count.
                dr.Bg = int.Parse(bgStr);
            }
            // end + 3 skips the three characters of "-->".
            string edStr = timeLine.Substring(end + 3).Trim();
            if (edStr.IndexOf(":") > -1)
            {
                string[] eds = edStr.Split(',');
                if (eds.Length > 1)
                {
                    int ed = int.Parse(eds[1]);
                    string[] eds0 = eds[0].Split(':');
                    ed = ed + (int.Parse(eds0[0]) * 60 * 60 + int.Parse(eds0[1]) * 60 + int.Parse(eds0[2])) * 1000;
                    dr.Ed = ed;
                }
            }
            else
            {
                dr.Ed = int.Parse(edStr);
            }
            dr.Onebest = textLine;
            return dr;
        }
        /// <summary>
        /// 初始化文本框
        /// </summary>
        private void ShowContent()
        {
            // Each segment gets a control with its list index, between two 5-pixel spacers.
            // ReadDataResult never adds null entries, so the n-th DataResultUserControl matches
            // _li[n], which FlagContent, export2R and the shortcuts depend on.
            for (int i = 0; i < _li.Count; i++)
            {
                if (_li.ElementAt(i) == null)
                {
                    continue;
                }
                TextBlock tbTemp = new TextBlock();
                tbTemp.Height = 5;
                this.OldTxtStackPanel.Children.Add(tbTemp);
                DataResultUserControl dr = new DataResultUserControl(this, this.OldTxtStackPanel, _li.ElementAt(i), i);
                this.OldTxtStackPanel.Children.Add(dr);
                TextBlock tb = new TextBlock();
                tb.Height = 5;
                this.OldTxtStackPanel.Children.Add(tb);
            }
        }
        /// <summary>
        /// 初始化音频
        /// </summary>
        private void InitWaveFormat()
        {
            // The handler is attached after the waveform is set up, so position updates only
            // arrive once loading has succeeded.
            this.waveFormatUserControl.InitWaveFormat(vfi);
            this.waveFormatUserControl.TimeChanged += WaveFormatUserControl_TimeChanged;
        }

        private void WaveFormatUserControl_TimeChanged(object sender, TimeEventArgs e)
        {
            // Without segments there is nothing to track, and _ts also stays unchanged.
            if(_li == null)
            {
                return;
            }
            this._ts = e.TimeSpan;
            // Containment uses strict bounds, so a time equal to a segment's Bg or Ed lies in no
            // segment. With segments 0–2000 and 2000–5000, time 2000 changes nothing.
            int time = (int)_ts.TotalMilliseconds;
            int lastIndex = _curIndex;
            var dr = _li.ElementAt(this._curIndex);
            //当前句
            if(dr.Bg < time && dr.Ed > time)
            {
                return;
            }
            //重听当前句
            if (_isRepeat)
            {
                // In repeat mode, leaving the current segment replays it instead of moving on, so
                // it loops until Alt+W clears the flag.
                this.waveFormatUserControl.play(_li.ElementAt(this._curIndex));
                return;
            }
            //高亮播放的当前句
            if (_li.Count > _curIndex + 1)
            {
                DataResult drNext = _li.ElementAt(_curIndex + 1);
                if(drNext.Bg < time && drNext.Ed >time)
                {
                    _curIndex++;
                    this.FlagContent(lastIndex);
                    return;
                }
            }

            if((_curIndex - 1) >= 0)
            {
                DataResult drLast = _li.ElementAt(_curIndex - 1);
                if(drLast.Bg < time && drLast.Ed > time)
                {
                    _curIndex--;
                    this.FlagContent(lastIndex);
                    return;
                }
            }
            //兜底
            for(int i=0;i < _li.Count;i++)
            {
                DataResult dr0 = _li.ElementAt(i);
                if (dr0.Bg < time && dr0.Ed > time)
                {
                    _curIndex = i;
                    this.FlagContent(lastIndex);
                    return;
                }
            }
        }
        /// <summary>
        /// 高亮显示当前句
        /// </summary>
        /// <param name="lastIndex"></param>
        private void FlagContent(int lastIndex)
        {
            try
            {
                // Clears the old highlight, scrolls the new one into view and highlights it in
                // yellow; any exception, such as an index past the controls, is ignored and leaves
                // the view as is.
                var drLast = this.OldTxtStackPanel.Children.OfType<DataResultUserControl>().ElementAt(lastIndex);
                drLast.border.Background = Brushes.WhiteSmoke;
                var dr = this.OldTxtStackPanel.Children.OfType<DataResultUserControl>().ElementAt(_curIndex);
                double verticalOffset = MyScrollViewer.VerticalOffset;
                Point origin = new Point(0, verticalOffset);
                // Adding the current offset to the control's top, as seen from the viewer, gives
                // its place in the scrolled content; 50 is then taken off so it sits about 50
                // pixels below the top edge.
                Point offset = dr.TransformToVisual(MyScrollViewer).Transform(origin);
                MyScrollViewer.ScrollToVerticalOffset(offset.Y - 50);
                dr.border.Background = Brushes.Yellow;
            }
            catch (Exception) { }
        }
        /// <summary>
        /// 界面键盘事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OldTxtStackPanel_KeyDown(object sender, KeyEventArgs e)
        {
        }
        /// <summary>
        /// 复制到右侧
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void all2RightBtn_Click(object sender, RoutedEventArgs e)
        {
            // Segment texts are appended one after another with no separator.
            foreach (var val in this.OldTxtStackPanel.Children.OfType<DataResultUserControl>())
            {
                this.Editor.AppendText(val.textBlock.Text);
            }
        }
        /// <summary>
        /// 保存按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void saveBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Order is xaml, then txt, then srt. A failure in any of them stops the rest and
                // is shown instead of the success message.
                this.save2File();          
                this.save2Txt();
                this.saveSrt2File();
                MessageBox.Show("保存成功");
            }
            catch(Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
        }
        /// <summary>
        /// 读取已保存的文本
        /// </summary>
        private void readFromTxt()
        {
            try
            {
                // Same name as in ShowContentRight, but with ".txt".
                string path = System.IO.Path.Combine("temp" + vfi.Path.Substring(vfi.Path.LastIndexOf("\\")));
                string path0 = path.Substring(0, path.Length - 4) + ".txt";
                if (!File.Exists(path0))
                {
                    return;
                }
                string text;
                using (StreamReader sr = new StreamReader(new FileStream(path0, FileMode.Open), Encoding.UTF8))
                {
                    text = sr.ReadToEnd();
                }
                TextRange textRange = new TextRange(this.Editor.Document.ContentStart, this.Editor.Document.ContentEnd);
                // Setting Text replaces the whole document with unformatted text.
                textRange.Text = text;
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// 保存成txt
        /// </summary>
        private void save2Txt()
        {
            try
            {
                TextRange textRange = new TextRange(this.Editor.Document.ContentStart, this.Editor.Document.ContentEnd);
                string tt = textRange.Text;
                string path = System.IO.Path.Combine("temp" + vfi.Path.Substring(vfi.Path.LastIndexOf("\\")));
                string path0 = path.Substring(0, path.Length - 4) + ".txt";
                // The true argument makes the encoder write a UTF-8 byte order mark.
                System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding(true);
                // FileMode.Create makes the file or truncates an existing one.
                FileStream f = new FileStream(path0, FileMode.Create);
                StreamWriter w = new StreamWriter(f, encoding);
                w.Write(tt);
                w.Flush();
                w.Close();
                f.Close();
            }
            catch (Exception)
            {
                // The error is rethrown so saveBtn_Click shows it and skips the SRT step.
                throw;
            }
        }
        /// <summary>
        /// 保存字幕文件
        /// </summary>
        private void saveSrt2File()
        {
            // Controls are read in display order, and getDataResult supplies each segment's times
            // and text for the rebuilt file.
            List<DataResultUserControl> li = this.OldTxtStackPanel.Children.OfType<DataResultUserControl>().ToList<DataResultUserControl>();
            string tt = string.Empty;
            int index = 1;
            foreach(DataResultUserControl drUC in li)
            {
                DataResult dr = drUC.getDataResult();
                // Records are numbered from 1, whatever index the loaded file used.
                tt = tt + index + "\r\n";
                tt = tt + OperateSaveFile.getStrTime(dr.Bg) + " --> " + OperateSaveFile.getStrTime(dr.Ed) + "\r\n";
                // Listed ASCII and full-width punctuation is trimmed from both ends, e.g. "，你好。"
                // becomes "你好".
                char[] splits = ",，.。!！、".ToCharArray();
                tt = tt + dr.Onebest.TrimStart(splits).TrimEnd(splits) + "\r\n\r\n";
                index++;
            }
            StringBuilder sbd = new StringBuilder(MessageDigestUtil.Base64AndMD5(vfi.Path));
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                sbd.Replace(c.ToString(), string.Empty);
            }
            string path = AppDomain.CurrentDomain.BaseDirectory + "temp\\" + sbd.ToString() + "-字幕.srt";
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding(true);
            // FileMode.Truncate needs the file to exist; if no subtitle file was loaded, this
            // throws and saveBtn_Click shows the error.
            FileStream f = new FileStream(path, FileMode.Truncate);
            StreamWriter w = new StreamWriter(f, encoding);
            w.Write(tt);
            w.Flush();
            w.Close();
            f.Close();
            string tempPath = vfi.Path;
            // With Myself set, the copy goes to the configured folder under the audio's name. With
            // Path "E:\out" and audio "D:\rec\a.mp3", the base becomes "E:\out\a.mp3".
            if(ConfigMy.GetSettings().Myself)
            {
                tempPath = ConfigMy.GetSettings().Path + tempPath.Substring(tempPath.LastIndexOf("\\"));
            }
            //自动保存字幕文件
            if (ConfigMy.GetSettings().Srt)
            {
                // The extension is kept in the name, giving e.g. "D:\rec\a.mp3-字幕.srt"; an
                // existing copy is overwritten.
                File.Copy(path, tempPath + "-字幕.srt",true);
            }
        }
        /// <summary>
        /// 保存成xaml
        /// </summary>
        private void save2File()
        {
            // Same relative "temp\name.xaml" path that ShowContentRight loads from.
            string path = System.IO.Path.Combine("temp"+ vfi.Path.Substring(vfi.Path.LastIndexOf("\\")));
            path = path.Substring(0, path.Length - 4) + ".xaml";
            // File.Create truncates any earlier save, so a failed Save can leave the file partly
            // written.
            using (FileStream fs = File.Create(path))
            {
                TextRange textRange = new TextRange(this.Editor.Document.ContentStart, this.Editor.Document.ContentEnd);
                string format = DataFormats.Text;
                var ext = System.IO.Path.GetExtension(path);
                // With the ".xaml" name built above, the XAML format is always chosen.
                if (string.Compare(ext, ".xaml", true) == 0)
                {
                    format = DataFormats.Xaml;
                }
                else if (string.Compare(ext, ".rtf", true) == 0)
                {
                    format = DataFormats.Rtf;
                }
                textRange.Save(fs, format);
            }
        }
        /// <summary>
        /// 导出带格式的对话记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void exportBtn_Click(object sender, RoutedEventArgs e)
        {
            // Starts in the user's Documents folder.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.InitialDirectory = path;
            sfd.Filter = "doc文档|*.doc|docx文档|*.docx";
            if (sfd.ShowDialog() == true)
            {
                using (FileStream fs = File.Create(sfd.FileName))
                {
                    TextRange textRange = new TextRange(this.Editor.Document.ContentStart, this.Editor.Document.ContentEnd);
                    // The content is written as RTF whichever of .doc or .docx is chosen.
                    textRange.Save(fs, DataFormats.Rtf);
                }

                MessageBox.Show("保存成功");
            }
        }
        /// <summary>
        /// 播放指定的句子
        /// </summary>
        /// <param name="dr"></param>
        internal void play(DataResult dr)
        {
            // Called by the segment controls, which get this window in their constructor.
            this.waveFormatUserControl.play(dr);
        }
        /// <summary>
        /// 导出当前行到右侧编辑框
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="cur"></param>
        public void export2R(DataResult dr,int cur)
        {
            // A valid index reads the text from that control rather than from dr.
            if (cur > -1)
            {
                DataResult dr0 = this.OldTxtStackPanel.Children.OfType<DataResultUserControl>().ToList<DataResultUserControl>().ElementAt(cur).getDataResult();
                this.Editor.AppendText(dr0.Onebest);
            }
            else
            {
                this.Editor.AppendText(dr.Onebest);
            }
        }
        /// <summary>
        /// 搜索框事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter starts a search.
            if(e.Key != Key.Return)
            {
                return;
            }
            string tt = this.SearchBox.Text;
            // Every segment is reset to WhiteSmoke first, then matches turn YellowGreen. The match
            // is culture-sensitive and case-sensitive, and an empty search string matches every
            // segment, since IndexOf("") is 0.
            foreach(var uc in this.OldTxtStackPanel.Children.OfType<DataResultUserControl>())
            {
                ((Border)(uc.textBlock.Parent)).Background = Brushes.WhiteSmoke;
                if (uc.textBlock.Text.IndexOf(tt) > -1)
                {
                    ((Border)(uc.textBlock.Parent)).Background = Brushes.YellowGreen;
                }
            }
        }
        /// <summary>
        /// 输入框事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Editor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }
        /// <summary>
        /// 窗口事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Each shortcut checks Alt on its own, so holding Alt with several letters runs every
            // matching action in this order. Any exception, e.g. when no segments are loaded, is
            // ignored.
            try
            {
                //播放、暂停、左ALT+Q
                if (e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt))
                {
                    if(e.KeyboardDevice.IsKeyDown(Key.Q))
                    {
                        this.waveFormatUserControl.playOrPause();
                    }
                }

                //重听当前句子 左ALT+W
                if (e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt))
                {
                    if (e.KeyboardDevice.IsKeyDown(Key.W))
                    {
                        // W plays the current segment once and ends repeat mode, while R below
                        // turns it on so WaveFormatUserControl_TimeChanged keeps replaying.
                        this._isRepeat = false;
                        if (_curIndex > -1 && _curIndex < _li.Count())
                        {
                            this.waveFormatUserControl.play(_li.ElementAt(_curIndex));
                        }
                    }
                }
                //重复播放当前句子 ALT+R
                if (e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt))
                {
                    if (e.KeyboardDevice.IsKeyDown(Key.R))
                    {
                        this._isRepeat = true;
                        if (_curIndex > -1 && _curIndex < _li.Count())
                        {
                            this.waveFormatUserControl.play(_li.ElementAt(_curIndex));
                        }
                    }
                }
                //上一句
                if (e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt))
                {
                    if (e.KeyboardDevice.IsKeyDown(Key.D))
                    {
                        // D does nothing on the first segment, and F below nothing on the last.
                        if (_curIndex > 0)
                        {
                            int lastIndex = _curIndex;
                            _curIndex--;
                            this.waveFormatUserControl.play(_li.ElementAt(_curIndex));
                            this.FlagContent(lastIndex);
                        }
                    }
                }
                //下一句
                if (e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt))
                {
                    if (e.KeyboardDevice.IsKeyDown(Key.F))
                    {
                        if (_curIndex < (_li.Count - 1))
                        {
                            int lastIndex = _curIndex;
                            _curIndex++;
                            this.waveFormatUserControl.play(_li.ElementAt(_curIndex));
                            this.FlagContent(lastIndex);
                        }
                    }
                }

                //快进 ALT+Z
                if (e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt))
                {
                    if (e.KeyboardDevice.IsKeyDown(Key.Z))
                    {
                        this.waveFormatUserControl.fast();
                    }
                }
                //快退 左ALT+X
                if (e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt))
                {
                    if (e.KeyboardDevice.IsKeyDown(Key.X))
                    {
                        this.waveFormatUserControl.fastback();
                    }
                }

                //复制到右侧编辑框 左ALT+V
                if (e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt))
                {
                    if(e.KeyboardDevice.IsKeyDown(Key.V))
                    {
                        if (_curIndex > -1 && _curIndex < _li.Count())
                        {
                            this.export2R(_li.ElementAt(_curIndex), _curIndex);
                        }
                    }
                }
                //时间戳 左ALT+T
                if (e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt))
                {
                    if (e.KeyboardDevice.IsKeyDown(Key.T))
                    {
                        // Fields are not zero-padded, so 1 min 5.3 s gives "0:1:5.300：" with a
                        // full-width colon.
                        string tt = string.Format("{0}:{1}:{2}.{3}：",_ts.Hours,_ts.Minutes,_ts.Seconds,_ts.Milliseconds);
                        this.Editor.Focus();
                        this.Editor.CaretPosition.InsertTextInRun(tt);
                    }
                }

                //插入A
                if (e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt))
                {
                    if (e.KeyboardDevice.IsKeyDown(Key.A))
                    {
                        // Focus moves to the editor first so the text goes in at its caret.
                        this.Editor.Focus();
                        this.Editor.CaretPosition.InsertTextInRun("A：");
                    }
                }
                //插入B
                if (e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt))
                {
                    if (e.KeyboardDevice.IsKeyDown(Key.B))
                    {
                        this.Editor.Focus();
                        this.Editor.CaretPosition.InsertTextInRun("B：");
                    }
                }

                //保存 左ALT+S
                if (e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt))
                {
                    if (e.KeyboardDevice.IsKeyDown(Key.S))
                    {
                        // The handler does not use sender or e, so passing null is enough.
                        this.saveBtn_Click(null, null);
                    }
                }
                //导出 左ALT+E
                if (e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt))
                {
                    if (e.KeyboardDevice.IsKeyDown(Key.E))
                    {
                        this.exportBtn_Click(null, null);
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// 显示快捷使用说明
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Alt+Q：播放、暂停\n\r" +
                            "Alt+V：拷贝当前句到右侧\n\r" +
                            "Alt+W：重听当前句\n\r" +
                            "Alt+R：重复当前句\n\r" +
                            "Alt+D：上一句\n\r" +
                            "Alt+F：下一句\n\r" +
                            "Alt+Z：快进\n\r" +
                            "Alt+X：快退\n\r" +
                            "Alt+T：插入时间\n\r" +
                            "Alt+A：插入说话人A\n\r" +
                            "Alt+B：插入说话人B\n\r" +
                            "Alt+S：保存\n\r" +
                            "Alt+E：导出","快捷键使用说明");
        }
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comBtnFontSize != null)
            {
                // Uses the first newly chosen item and stores its FontID in the editor's Tag
                // before FontSize formatting is applied; events before comBtnFontSize is set are
                // skipped.
                FontSize model = (FontSize)e.AddedItems[0];
                this.Editor.Tag = model.FontID;
                RichFormatFactory.CreateRichFormat(BTNType.FontSize).SetFormat(this.Editor);
            }
        }

        private void btnBold_Click(object sender, RoutedEventArgs e)
        {
            BTNType type = BTNType.Bold;
            // The button's Tag names the format type; text that is no BTNType does nothing.
            if (Enum.TryParse<BTNType>(((Button)sender).Tag.ToString(), out type))
            {
                RichFormatFactory.CreateRichFormat(type).SetFormat(this.Editor);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The timer is stopped and dropped first so no autosave tick follows the final save.
            if (this.saveDataTimer != null)
            {
                this.saveDataTimer.Stop();
                this.saveDataTimer = null;
            }
            // As in the timer tick, an exception here would end the program; the user is told the
            // edit was not saved.
            try
            {
                save2File();
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
        }

        private void bntPrint_Click(object sender, RoutedEventArgs e)
        {
            PrintDialog printDialog = new PrintDialog();
            if (printDialog.ShowDialog() == true)
            {
                // Sends two print jobs: the editor as a visual, then its document page by page.
                printDialog.PrintVisual(this.Editor, "printing as visual");
                printDialog.PrintDocument(((IDocumentPaginatorSource)this.Editor.Document).DocumentPaginator, "printing as paginator");
            }
        }
    }
}
