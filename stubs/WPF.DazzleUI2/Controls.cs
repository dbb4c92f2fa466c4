// Stand-in for the WPF.DazzleUI2 skin library: its controls as plain subclasses of the WPF
// controls they skin, without the skin.
using System.Windows;
using System.Windows.Controls;

namespace WPF.DazzleUI2.Controls
{
    public class DazzleWindow : Window
    {
    }

    public class DazzleTabControl : TabControl
    {
    }

    public class DazzleTabItem : TabItem
    {
    }

    public class DazzleButton : Button
    {
    }
}
