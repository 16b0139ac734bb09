/*
 * Window with no behaviour beyond loading its XAML layout.
 */
using System.Windows;

namespace GartaVia.Views
{
    /// <summary>
    /// バージョン情報ダイアログ
    /// </summary>
    public partial class VersionInfoWindow : Window
    {
        public VersionInfoWindow()
        {
            InitializeComponent();
        }
    }
}
