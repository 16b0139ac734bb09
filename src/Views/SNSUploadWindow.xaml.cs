/*
 * Upload settings dialog bound to a new SNSUploadWindowViewModel that receives the SNS type; it
 * closes with true when OK is clicked.
 */
using System.Windows;
using GartaVia.Common;
using GartaVia.ViewModels;

namespace GartaVia.Views
{
    /// <summary>
    /// 動画投稿の設定（タイトル、概要、公開設定、サイズ、カメラの向き）を入力するダイアログ
    /// </summary>
    public partial class SNSUploadWindow : Window
    {
        public SNSUploadWindow(SNSType type)
        {
            InitializeComponent();
            DataContext = new SNSUploadWindowViewModel() { type = type };
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
