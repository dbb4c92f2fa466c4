/*
 * A layout-only page; the constructor just loads its XAML.
 */
using System.Windows.Controls;

namespace ixteRa.Pages
{
    /// <summary>
    /// 会议录音页：显示 RecordingsView。
    /// </summary>
    public partial class HYLYPage : Page
    {
        public HYLYPage()
        {
            InitializeComponent();
        }
    }
}
