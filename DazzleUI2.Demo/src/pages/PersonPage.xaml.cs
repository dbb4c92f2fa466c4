/*
 * Account page of the personal area. It shows the registration state from settings when it loads,
 * lets the main window run registration, opens the membership dialog, and sends 1 on "OnLined" to
 * go back.
 */
using System.Windows;
using System.Windows.Controls;
using DazzleUI2.Demo;
using DazzleUI2.Demo.Properties;
using DazzleUI2.Demo.window;
using sing_broadcast;

namespace ixteRa.Pages
{
    /// <summary>
    /// 个人中心的账号页：显示注册状态和会员版本。
    /// </summary>
    public partial class PersonPage : Page
    {
        public PersonPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ShowState();
        }

        private void ShowState()
        {
            // For example, a registered install whose Version is "pro" shows 已注册(pro).
            stateTb.Text = Settings.Default.isRegistered ? "已注册(" + Settings.Default.Version + ")" : "未注册";
        }

        private void registerBtn_Click(object sender, RoutedEventArgs e)
        {
            (Window.GetWindow(this) as MainWindow).Register();
            // Re-read afterwards so the label reflects any change Register made to isRegistered or
            // Version in settings.
            ShowState();
        }

        private void vipBtn_Click(object sender, RoutedEventArgs e)
        {
            new OpenVipWindow().ShowDialog();
        }

        private void backH_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send<int>(1, "OnLined");
        }
    }
}
