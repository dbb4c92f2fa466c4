/*
 * A layout-only page; the constructor just loads its XAML.
 */
using System.Windows.Controls;

namespace ixteRa.Pages
{
    /// <summary>
    /// 讯飞开放平台页：录音转写页隐藏时代替它显示。
    /// </summary>
    public partial class IflyPage : Page
    {
        public IflyPage()
        {
            InitializeComponent();
        }
    }
}
