/*
 * Code-behind for a user control that only loads its XAML-defined content and has no logic of its
 * own.
 */
using System.Windows;
using System.Windows.Controls;

namespace DazzleUI2.Demo.pages
{
    /// <summary>
    /// RecordingsView.xaml 的交互逻辑
    /// </summary>
    public partial class RecordingsView : UserControl
    {
        public RecordingsView()
        {
            InitializeComponent();
            
        }
    }
}
