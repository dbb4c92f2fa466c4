/*
 * Places the window at the bottom centre of the work area, 40 units up, and shows only the last
 * sentence of the recognised text.
 */
using System.Windows;

namespace DazzleUI2.Demo.window
{
    /// <summary>
    /// 实时转写的字幕窗口：置顶，只显示最新的一句。
    /// </summary>
    public partial class SubtitlesWindow : Window
    {
        private static readonly char[] ends = "。！？.!?\r\n".ToCharArray();

        public SubtitlesWindow()
        {
            InitializeComponent();
            // 调用方设 WindowStartupLocation.Manual，窗口自己放到工作区底部居中
            Rect area = SystemParameters.WorkArea;
            Left = area.Left + (area.Width - Width) / 2;
            Top = area.Bottom - Height - 40;
        }

        /// <summary>
        /// text 为识别到的全部文字，显示其中最后一句（句末标点之后的不完整句也算一句）。
        /// </summary>
        public void ShowContent(string text)
        {
            string s = text.Trim();
            // The last character is left out of the search so that a closing mark stays with its
            // sentence: "你好。再见。" matches at 2 and shows "再见。". With no mark, i is -1 and the whole
            // text shows.
            int i = s.Substring(0, s.Length - 1).LastIndexOfAny(ends);
            contentTb.Text = s.Substring(i + 1);
        }
    }
}
