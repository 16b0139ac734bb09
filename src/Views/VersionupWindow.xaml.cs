/*
 * Window whose view model is set from outside; on close it calls Cancel on that view model if
 * DataContext is a VersionupWindowViewModel.
 */
using System;
using System.Windows;
using GartaVia.ViewModels;

namespace GartaVia.Views
{
    /// <summary>
    /// 最新バージョンを確認し、更新を促すダイアログ
    /// </summary>
    public partial class VersionupWindow : Window
    {
        public VersionupWindow()
        {
            InitializeComponent();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // 取得中に閉じられた場合は要求をキャンセルする
            (DataContext as VersionupWindowViewModel)?.Cancel();
        }
    }
}
