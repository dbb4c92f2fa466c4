/*
 * Settings dialog. The constructor copies the current OutputSettings into the controls, and the
 * save button writes them back onto the object GetSettings returns before ConfigMy.SaveSettings is
 * called. Closing the window without saving leaves every value unchanged, because assignments
 * happen only on save.
 */
using System.Windows;
using DazzleUI2.Demo.config;

namespace DazzleUI2.Demo.window
{
    /// <summary>
    /// 设置窗口：编辑并保存 ConfigMy.GetSettings()（输出文件夹、字幕）。
    /// </summary>
    public partial class SetWindow : Window
    {
        public SetWindow()
        {
            InitializeComponent();
            OutputSettings s = ConfigMy.GetSettings();
            myselfCBox.IsChecked = s.Myself;
            pathTb.Text = s.Path;
            srtCBox.IsChecked = s.Srt;
        }

        private void browseBtn_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts at the current text, and the chosen folder is taken only when the
            // user confirms with OK.
            var dlg = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = pathTb.Text };
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                pathTb.Text = dlg.SelectedPath;
        }

        private void saveBtn_Click(object sender, RoutedEventArgs e)
        {
            OutputSettings s = ConfigMy.GetSettings();
            // Unchecked and indeterminate both count as false.
            s.Myself = myselfCBox.IsChecked == true;
            // 调用处在 Path 后接 "\文件名"，所以去掉结尾的 '\'
            s.Path = pathTb.Text.Trim().TrimEnd('\\');
            s.Srt = srtCBox.IsChecked == true;
            ConfigMy.SaveSettings();
            Close();
        }
    }
}
