/*
 * Full-screen window that takes the player's ClassWin32 host as the child of its WindowHostElement
 * and gives it back when closing. It must give it back because a WPF element can have only one
 * parent at a time.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using GartaVia.Player;

namespace GartaVia.Views
{
    /// <summary>
    /// プレイヤーを全画面で表示するウィンドウ（Escで閉じる）
    /// </summary>
    public partial class FullScreenPlayerWindow : Window
    {
        public FullScreenPlayerWindow(DActionPlayer player)
        {
            InitializeComponent();
            this.WindowHostElement.Child = player._classWin32;
        }

        /// <summary>
        /// プレイヤーのウィンドウを手放す（メイン画面に戻すため）
        /// </summary>
        public void DismissPlayerFromWindow()
        {
            // Clearing Child frees the host for another element to take; Window_Closing calls
            // this, so closing with Esc releases it too.
            this.WindowHostElement.Child = null;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            this.DismissPlayerFromWindow();
        }
    }
}
