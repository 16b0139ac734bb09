/*
 * Dialog whose OK button sets DialogResult to true, which closes a window opened with ShowDialog
 * and makes that call return true.
 */
using System.Windows;

namespace GartaVia.Views
{
    /// <summary>
    /// パノラマ書き出しの設定（サイズ、カメラの向き）を選ぶダイアログ
    /// </summary>
    public partial class PanoramaExportWindow : Window
    {
        public PanoramaExportWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
