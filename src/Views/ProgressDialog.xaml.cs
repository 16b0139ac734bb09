/*
 * Progress window made of a message, a ProgressBar and a cancel button.
 * ShowDialogWithProgressAction runs the work on a pool thread once the window is rendered, then
 * closes the modal dialog itself. Any close not started by the code is refused, and it becomes a
 * cancel when the cancel button is visible. Cancel signals the token, if one exists, and raises
 * ProgressDialogCanceled.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using GartaVia.Properties;

namespace GartaVia.Views
{
    /// <summary>
    /// 進捗ダイアログ。処理を別スレッドで実行しながらモーダル表示するか、Show()でモードレス表示する。
    /// </summary>
    public partial class ProgressDialog : Window
    {
        /// <summary>
        /// Created anew by each ShowDialogWithProgressAction call; stays null for a dialog opened
        /// with Show, where Cancel only updates the UI and raises the event.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Set just before the dialog closes itself; while it is false, Window_Closing cancels
        /// every close.
        /// </summary>
        private bool isForceClose;

        /// <summary>
        /// キャンセルボタン（または閉じるボタン）が押された
        /// </summary>
        public event EventHandler ProgressDialogCanceled;

        public ProgressDialog()
        {
            InitializeComponent();
        }

        public string Message
        {
            get { return MessageText.Text; }
            set { MessageText.Text = value; }
        }

        public bool IsIndeterminate
        {
            get { return Progress.IsIndeterminate; }
            set { Progress.IsIndeterminate = value; }
        }

        public bool IsCancelable
        {
            get { return CancelButton.Visibility == Visibility.Visible; }
            set { CancelButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public double Minimum
        {
            get { return Progress.Minimum; }
            set { Progress.Minimum = value; }
        }

        public double Maximum
        {
            get { return Progress.Maximum; }
            set { Progress.Maximum = value; }
        }

        /// <summary>
        /// The getter is not marshalled and must run on the window's thread. Because the setter
        /// only queues the change, a read right after a set can still return the old value.
        /// </summary>
        public double Value
        {
            get { return Progress.Value; }
            // The screen recording's progress arrives on the engine's thread.
            set { Dispatcher.BeginInvoke((Action)(() => Progress.Value = value)); }
        }

        /// <summary>
        /// 処理中に発生した例外（キャンセル以外）
        /// </summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// 処理を別スレッドで実行し、終わるまでモーダル表示する。
        /// キャンセルされた場合は DialogResult が false になる。
        /// </summary>
        public void ShowDialogWithProgressAction(Action<CancellationToken> action)
        {
            cancellationTokenSource = new CancellationTokenSource();
            CancellationToken token = cancellationTokenSource.Token;
            // Starting the work on ContentRendered means DialogResult is set only after ShowDialog
            // has shown the window, since setting it on a window not shown as a dialog throws.
            ContentRendered += async (sender, e) =>
            {
                bool result = true;
                try
                {
                    await Task.Run(() => action(token));
                }
                catch (OperationCanceledException)
                {
                    result = false;
                }
                catch (Exception ex)
                {
                    Exception = ex;
                }
                // An exception other than a cancel still ends with DialogResult true, so callers
                // must check Exception as well.
                isForceClose = true;
                DialogResult = result;
            };
            ShowDialog();
        }

        /// <summary>
        /// キャンセルせずに閉じる
        /// </summary>
        public void ForceClose()
        {
            isForceClose = true;
            Close();
        }

        private void Cancel()
        {
            // The button is disabled by the first call, so repeated clicks or close attempts
            // cancel only once.
            if (!CancelButton.IsEnabled)
            {
                return;
            }
            CancelButton.IsEnabled = false;
            Message = Languages.ProgressDialogMessageCanceling;
            cancellationTokenSource?.Cancel();
            ProgressDialogCanceled?.Invoke(this, EventArgs.Empty);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Cancel();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // 処理中は閉じずにキャンセルとして扱う
            if (!isForceClose)
            {
                e.Cancel = true;
                if (IsCancelable)
                {
                    Cancel();
                }
            }
        }
    }
}
