/*
 * Settings window whose code-behind only loads its XAML layout, with no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace AppStore.Views
{
    /// <summary>
    /// winSettings.xaml 的交互逻辑
    /// </summary>
    public partial class WinSettings : Window
    {
        public WinSettings()
        {
            InitializeComponent();
        }
    }
}
