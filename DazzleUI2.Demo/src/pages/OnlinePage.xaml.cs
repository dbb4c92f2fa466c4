/*
 * Online transcription page whose only code sends 1 on the "OnLined" token to return to the
 * personal-area home page.
 */
using System.Windows;
using System.Windows.Controls;
using sing_broadcast;

namespace ixteRa.Pages
{
    /// <summary>
    /// 个人中心的在线转写页。
    /// </summary>
    public partial class OnlinePage : Page
    {
        public OnlinePage()
        {
            InitializeComponent();
        }

        private void backH_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send<int>(1, "OnLined");
        }
    }
}
