/*
 * Help page whose only behavior is opening the site address from App.getMyWebsite through
 * Process.Start, which hands it to the system's default handler.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using DazzleUI2.Demo;

namespace ixteRa.Pages
{
    /// <summary>
    /// 帮助页。
    /// </summary>
    public partial class HelpPage : Page
    {
        public HelpPage()
        {
            InitializeComponent();
        }

        private void siteH_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(App.getMyWebsite());
        }
    }
}
