/*
 * Shows the transcription history kept in logs/history.log, one entry per line with fields
 * separated by "@#&", and acts on the row selected in dataGrid. readLog is the only loader: it
 * runs when the page opens, from the search button and after a delete, refilling _li and the
 * duration totals in msgTB. Row handlers play the audio, open its folder, open or fetch the
 * transcript document, or edit the entry. Fetching goes one of two ways by entry type: a server
 * call that downloads a finished file, or an SDK result checked in ForResult and written by
 * OperateSaveFile. Deleting and clearing change the log file itself, so the change outlasts a
 * reload.
 */
using DazzleUI2.Demo.alibaba;
using DazzleUI2.Demo.alibaba.api;
using DazzleUI2.Demo.Model;
using DazzleUI2.Demo.util;
using DazzleUI2.Demo.config;
using DazzleUI2.Demo.ifly;
using DazzleUI2.Demo.ifly.dto;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using UIShell.WpfShellPlugin;

namespace DazzleUI2.Demo.pages
{
    /// <summary>
    /// ZXJLPage.xaml 的交互逻辑
    /// </summary>
    public partial class ZXJLPage : Page
    {

        public ZXJLPage()
        {
            InitializeComponent();
            // Calls the search handler directly, so the history is loaded as soon as the page is
            // built.
            searchBtn_Click(null, null);
        }


        /// <summary>
        /// The one collection bound to dataGrid; readLog clears and refills this same instance
        /// instead of making a new one.
        /// </summary>
        private ObservableCollection<VoiceFileInfo> _li = new ObservableCollection<VoiceFileInfo>();


        private void readLog()
        {

            // If the log file is missing nothing changes: the list, the button visibility and the
            // totals text all keep their previous state.
            if (System.IO.File.Exists("logs//history.log"))
            {
                this._li.Clear();
                //创建一个文件操作 指向Log话日志
                StreamReader sr = new StreamReader("logs//history.log", Encoding.UTF8);
                string line;
                TimeSpan onlineTotal = TimeSpan.Zero;
                TimeSpan otherTotal = TimeSpan.Zero;
                try
                {
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Field order is task id, audio path, duration, type, operate time, appid,
                        // secret key, then optionally LfasrType and three boolean flags.
                        string[] arr = line.Split(new string[] { "@#&" }, StringSplitOptions.None);
                        // Lines with no separator, such as blank lines, are skipped.
                        if (arr.Length > 1)
                        {
                            VoiceFileInfo vf = new VoiceFileInfo();
                            vf.Taskid = arr[0];
                            vf.Path = arr[1];
                            vf.Name = arr[2];
                            vf.lineData = line;
                            if (arr.Length > 3)
                            {
                                vf.type = arr[3];
                                // The third field is parsed as a duration, e.g. "00:01:30" on an
                                // entry typed 在线转写 adds 90 seconds to onlineTotal; every other
                                // type counts toward otherTotal.
                                if ("在线转写".Equals(arr[3]))
                                {
                                    onlineTotal = onlineTotal.Add(TimeSpan.Parse(arr[2]));
                                }
                                else
                                {
                                    otherTotal = otherTotal.Add(TimeSpan.Parse(arr[2]));
                                }
                                vf.operateTime = arr[4];
                                vf.appid = arr[5];
                                vf.secret_key = arr[6];
                                if (arr.Length > 7)
                                {
                                    vf.LfasrType = arr[7];
                                }
                                // The three flags are read only when the line has at least 11
                                // fields; shorter lines leave s2TParam unset here, which later
                                // sends them down the default save route.
                                if (arr.Length > 10)
                                {
                                    S2TParam s2TParam = new S2TParam();
                                    s2TParam.RetentiveModalWords = bool.Parse(arr[8]);
                                    s2TParam.DistinguishSpeaker = bool.Parse(arr[9]);
                                    s2TParam.HasParticiple = bool.Parse(arr[10]);
                                    vf.s2TParam = s2TParam;
                                }
                            }
                            _li.Add(vf);
                        }

                    }
                }
                finally
                {
                    sr.Close();
                }
                // Buttons are only made visible here, never hidden again by this method.
                if (_li.Count > 0)
                {
                    playBtn.Visibility = Visibility.Visible;
                    openBtn.Visibility = Visibility.Visible;
                }
                // Example: 00:01:30 online and 00:02:00 other shows a total of 00:03:30.
                msgTB.Text = "总计转写时长：" + onlineTotal.Add(otherTotal).ToString() + "\r\n" +
                    "在线转写时长：" + onlineTotal.ToString() + "\r\n" +
                    "其他转写时长：" + otherTotal.ToString();
                dataGrid.ItemsSource = _li;
            }
        }

        private void playBtn_Click(object sender, RoutedEventArgs e)
        {
            VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
            if (vfi == null)
            {
                MessageBox.Show("请先选中一行");
                return;
            }
            try
            {
                // Starting a file path opens it with the program associated with its extension.
                System.Diagnostics.Process.Start(vfi.Path);
            }
            catch
            {
                MessageBox.Show("播放失败，可能文件已被删除");
            }
        }

        private void stopBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        private void deleteBtn_Click(object sender, RoutedEventArgs e)
        {
            VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
            if (vfi == null)
            {
                MessageBox.Show("请先选中一行");
                return;
            }
            // Removes the row from the displayed list only; history.log is untouched, so the row
            // comes back on the next readLog, unless delBtn rewrites the log from _li first.
            _li.Remove(vfi);
        }

        private void searchBtn_Click(object sender, RoutedEventArgs e)
        {
            readLog();
        }

        private void openBtn_Click(object sender, RoutedEventArgs e)
        {
            VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
            if (vfi == null)
            {
                MessageBox.Show("请先选中一行");
                return;
            }
            string path = vfi.Path;
            if (ConfigMy.GetSettings().Myself)
            {
                // With the custom-folder setting on, only the file name is kept, e.g. D:\rec\a.mp3
                // with setting path E:\out becomes E:\out\a.mp3.
                path = ConfigMy.GetSettings().Path + path.Substring(path.LastIndexOf("\\"));
            }
            FileInfo fi = new FileInfo(path);
            // Opens the containing folder, not the audio file.
            System.Diagnostics.Process.Start(fi.DirectoryName);
        }


        private void openDocBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                if (vfi == null)
                {
                    MessageBox.Show("请先选择与那个语音文件对应的转写结果");
                    return;
                }

                string path = vfi.Path;
                if (ConfigMy.GetSettings().Myself)
                {
                    path = ConfigMy.GetSettings().Path + path.Substring(path.LastIndexOf("\\"));
                }
                string saveDocPathStr = path + "-文稿-转写结果.doc";

                // The result is fetched only when no transcript document exists yet; an existing
                // one is opened as it is.
                if (!System.IO.File.Exists(saveDocPathStr))
                {
                    this.get2TextStatus(vfi);
                    // If the fetch wrote no file (still processing or failed), starting it throws
                    // and the catch below shows the message.
                    System.Diagnostics.Process.Start(saveDocPathStr);
                }
                else
                {
                    System.Diagnostics.Process.Start(saveDocPathStr);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void get2TextStatus(VoiceFileInfo vfi)
        {
            // Entries typed 人工精转 are queried from the server API; every other type is queried
            // through the SDK.
            if ("人工精转".Equals(vfi.type))
            {
                GetS2TResult(vfi);
            }
            else
            {
                string data = LfasrSDKUtil.GetS2TResult(vfi, false);
                ForResult(vfi, data);
            }
        }

        private string GetS2TResult(VoiceFileInfo vfi)
        {

            string url = "/taskTransferController/selectByObectKey1";

            Dictionary<string, string> dic = new Dictionary<string, string>();
            var id = Properties.Settings.Default.RegisterCode;
            dic.Add("id", vfi.Taskid);
            // Posts the entry's task id and reads the reply as a TaskTransfer.
            TaskTransfer taskTransfer = JsonConvert.DeserializeObject<TaskTransfer>(ApiUtil.post(url, dic));
            // Any other status writes no document, and the method returns an empty string either
            // way.
            if ("完成".Equals(taskTransfer.status))
            {
                vfi.Status = "转写完成";
                saveResult(vfi, taskTransfer);
            }
            return "";
        }

        private void saveResult(VoiceFileInfo vfi, TaskTransfer taskTransfer)
        {
            // Saved where openDocBtn_Click looks: the custom output folder when one is set.
            string saveDocPathStr = UIShell.WpfShellPlugin.OperateSaveFile.outPath(vfi.Path) + "-文稿-转写结果.doc";
            Util.OperateHttpWeb.HttpDownload(taskTransfer.result, saveDocPathStr);
        }

        private void ForResult(VoiceFileInfo vfi, string data)
        {
            // An empty or whitespace result is ignored without a message or a status change.
            if (string.IsNullOrWhiteSpace(data))
            {
                return;
            }
            // The SDK result carries its state as a text prefix: "fail..." marks the entry failed,
            // "progressing..." asks the user to wait, and anything else is taken as the finished
            // transcript.
            if (data.StartsWith("fail"))
            {
                MessageBox.Show(data);
                vfi.Status = "转写失败";
                return;
            }
            if (data.StartsWith("progressing"))
            {
                MessageBox.Show("处理中，请稍后");
                return;
            }
            vfi.Status = "转写完成";

            this.saveResult(vfi, data);
        }
        private void saveResult(VoiceFileInfo vfi, string data)
        {
            if (vfi.s2TParam != null)
            {
                // saveResult20 is chosen when modal words are not kept or participles are
                // requested, e.g. flags false/false/false; otherwise, or with no flags at all, the
                // registration-aware saveResult is used.
                if (vfi.s2TParam.RetentiveModalWords == false || vfi.s2TParam.HasParticiple == true)
                {
                    OperateSaveFile.saveResult20(data, vfi);
                    return;
                }
            }
            OperateSaveFile.saveResult(data, vfi, Properties.Settings.Default.isRegistered);

        }

        private void editBtn_Click(object sender, RoutedEventArgs e)
        {
            VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
            if (vfi == null)
            {
                MessageBox.Show("请先选择编辑的语音文件");
                return;
            }
            // The dialog gets the selected entry object itself and blocks until it is closed.
            EditWindow ew = new EditWindow(vfi);
            ew.ShowDialog();
        }

        private void delBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The confirmation comes before the selection check, so the user is asked even
                // when no row is selected.
                MessageBoxResult msgBR = MessageBox.Show("删除后数据将不能恢复", "是否确认删除", MessageBoxButton.YesNo);
                if (msgBR.Equals(MessageBoxResult.No))
                {
                    return;
                }
                VoiceFileInfo vfi = (VoiceFileInfo)dataGrid.SelectedItem;
                if (vfi == null)
                {
                    MessageBox.Show("请先选中一行");
                    return;
                }
                // Matches on the raw log line, so of several identical lines only the first is
                // removed; the break is needed because removing from the collection during its own
                // foreach would make the next step throw.
                foreach (VoiceFileInfo vo in _li)
                {
                    if (vo.lineData.Equals(vfi.lineData))
                    {
                        _li.Remove(vo);
                        break;
                    }
                }
                //写入文件
                FileStream fs = new FileStream("logs//history.log", FileMode.Truncate);
                //创建StreamWriter的对象
                StreamWriter sw = new StreamWriter(fs);
                // The log is rewritten from _li, so entries hidden earlier with deleteBtn are
                // dropped from the file as well.
                foreach (VoiceFileInfo vo in _li)
                {
                    sw.WriteLine(vo.lineData);
                }
                sw.Flush();
                sw.Close();
                fs.Close();

                // Reloading rebuilds the list from the rewritten file and recomputes the totals.
                readLog();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }



        private void ClearBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageBoxResult msgBR = MessageBox.Show("清空后数据将不能恢复", "是否确认清空", MessageBoxButton.YesNo);
                if (msgBR.Equals(MessageBoxResult.No))
                {
                    return;
                }
                //写入文件
                FileStream fs = new FileStream("logs//history.log", FileMode.Create);
                //创建StreamWriter的对象
                StreamWriter sw = new StreamWriter(fs);
                sw.Flush();
                sw.Close();
                fs.Close();
                // The list is cleared only once the log is, so a failed truncate leaves both as they were.
                _li.Clear();
                dataGrid.Items.Refresh();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
