/*
 * Entry page of the personal area. Its links broadcast an int on the "OnLined" token through
 * Messenger.Default and leave the actual page switch to whichever subscriber handles that token.
 */
using System.Windows;
using System.Windows.Controls;
using sing_broadcast;

namespace ixteRa.Pages
{
    /// <summary>
    /// 个人中心首页。"OnLined" 消息让 MainWindow 换页：1 本页，2 PersonPage，其它 OnlinePage。
    /// </summary>
    public partial class JSZXPage : Page
    {
        public JSZXPage()
        {
            InitializeComponent();
        }

        private void personH_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send<int>(2, "OnLined");
        }

        private void onlineH_Click(object sender, RoutedEventArgs e)
        {
            // The value 3 falls into the "other" case and so selects OnlinePage.
            Messenger.Default.Send<int>(3, "OnLined");
        }
    }
}
