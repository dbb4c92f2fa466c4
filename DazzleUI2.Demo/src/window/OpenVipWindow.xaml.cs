/*
 * Membership dialog that shows the current version from settings and opens the purchase page on
 * the product site. A failure to start the browser is ignored, so the dialog stays open.
 */
using System;
using System.Diagnostics;
using System.Windows;
using DazzleUI2.Demo.Properties;

namespace DazzleUI2.Demo.window
{
    /// <summary>
    /// 会员窗口：列出各版本，开通在官网的购买页完成，这里不售卖。
    /// </summary>
    public partial class OpenVipWindow : Window
    {
        public OpenVipWindow()
        {
            InitializeComponent();
            versionTb.Text = Settings.Default.isRegistered ? "当前：" + Settings.Default.Version : "当前：未注册";
        }

        private void buyBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The page path is appended to the site root returned by App.getMyWebsite.
                Process.Start(App.getMyWebsite() + "/goumaiS2T.html");
            }
            catch (Exception)
            {
            }
        }
    }
}
