/*
 * One editable sentence row in the edit window. It is built from a DataResult and its list index,
 * shows the start time and the text, and forwards play and copy requests to the owning EditWindow;
 * getDataResult pairs the original timing with whatever text is in the box now.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DazzleUI2.Demo.util;

namespace DazzleUI2.Demo.pages
{
    /// <summary>
    /// 编辑窗口左侧的一句：开始时间、可编辑的文字（textBlock，放在 border 里），
    /// 可播放本句或复制到右侧。index 为本句在结果列表中的位置。
    /// </summary>
    public partial class DataResultUserControl : UserControl
    {
        private readonly EditWindow owner;
        private readonly DataResult dr;
        private readonly int index;

        public DataResultUserControl(EditWindow owner, StackPanel panel, DataResult dr, int index)
        {
            InitializeComponent();
            this.owner = owner;
            this.dr = dr;
            this.index = index;
            // Bg is in milliseconds; for example, 83500 is shown as 00:01:23.
            timeTb.Text = TimeSpan.FromMilliseconds(dr.Bg).ToString(@"hh\:mm\:ss");
            textBlock.Text = dr.Onebest;
        }

        /// <summary>
        /// 本句的时间和编辑后的文字。
        /// </summary>
        public DataResult getDataResult()
        {
            // A new object on each call, so the edited text is captured at call time and dr itself
            // stays unchanged.
            return new DataResult { Bg = dr.Bg, Ed = dr.Ed, Onebest = textBlock.Text };
        }

        private void playBtn_Click(object sender, RoutedEventArgs e)
        {
            owner.play(dr);
        }

        private void export2RBtn_Click(object sender, RoutedEventArgs e)
        {
            // Passes the original dr, not the edited text, together with this row's position in
            // the result list.
            owner.export2R(dr, index);
        }
    }
}
