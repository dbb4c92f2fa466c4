/*
 * Handles clicks on a tools page whose links open external web pages through the shell's default
 * handler. One of these links is available only to registered users.
 */
using DazzleUI2.Demo.util;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace DazzleUI2.Demo.pages
{
    /// <summary>
    /// ToolPage.xaml 的交互逻辑
    /// </summary>
    public partial class ToolPage : Page
    {
        public ToolPage()
        {
            InitializeComponent();

        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {

            System.Diagnostics.Process.Start("https://shop.example/item.htm?id=545886145371");
        }

        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            Process.Start("https://shop.example/item.htm?id=545105158385");
        }


        private void Hyperlink_Click_2(object sender, RoutedEventArgs e)
        {
            Process.Start("https://shop.example/item.htm?id=548243339196");
        }

        private void Hyperlink_Click_3(object sender, RoutedEventArgs e)
        {
        }

        private void taobaoH_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://shop.example");
        }

        private void guanwangH_Click(object sender, RoutedEventArgs e)
        {
            // The address comes from App.getMyWebsite rather than a fixed string.
            Process.Start(App.getMyWebsite());
        }

        private void srfH_Click(object sender, RoutedEventArgs e)
        {
            // Unregistered users get a message instead of the page, using the same isRegistered
            // setting as the real-time page's trial gate.
            if (!Properties.Settings.Default.isRegistered)
            {
                MessageBox.Show("注册后可见");

                return;
            }
            Process.Start("http://www.downza.cn/soft/13588.html");
        }
    }
}
