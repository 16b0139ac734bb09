/*
 * Fetches the latest version info from the version repository while a cancelable progress dialog
 * is open and the owning window is disabled. It then reports through CallbackCommand whether that
 * version is newer than the running one. Invoke shows the dialog, awaits the request, and closes
 * the dialog before evaluating the response. The owning window is therefore enabled again before
 * the callback runs. Pressing cancel in the dialog forwards to the repository's Cancel method.
 */
using GartaVia.Common.Commands;
using GartaVia.Models.Connection;
using GartaVia.Models.Repository;
using GartaVia.Properties;
using GartaVia.Views;
using System.Windows;
using System.Windows.Interactivity;

namespace GartaVia.Common.Actions
{
    class GetVersionInfoAction : TriggerAction<DependencyObject>
    {
        public DelegateCommand<bool> CallbackCommand
        {
            get { return (DelegateCommand<bool>)GetValue(CallbackCommandProperty); }
            set { SetValue(CallbackCommandProperty, value); }
        }
        /// <summary>
        /// This is a dependency property so the view can bind the command that receives true when a
        /// newer version exists.
        /// </summary>
        public static readonly DependencyProperty CallbackCommandProperty =
            DependencyProperty.Register("CallbackCommand", typeof(DelegateCommand<bool>), typeof(GetVersionInfoAction), new PropertyMetadata());

        /// <summary>
        /// The continuation after the await resumes on the UI thread, so closing the dialog and
        /// re-enabling the window happen on the thread that owns them.
        /// </summary>
        protected override async void Invoke(object parameter)
        {
            ShowProgressDialog(Languages.ProgressDialogMessageVersionInfoRequesting);
            var response = await VersionInfoRepository.SharedInstance().GetVersionInfo();
            CloseProgressDialog();
            if (CallbackCommand != null)
            {
                // A null or unsuccessful response leaves this false. The callback therefore gets
                // false both when no update exists and when the check did not succeed.
                bool result = false;
                if (response != null && response.IsSuccess)
                {
                    var versionInfo = response.Data as VersionInfo;
                    var currentVersion = ApplicationInfoRepository.Version();
                    result = (versionInfo.version > currentVersion);
                }
                CallbackCommand.Execute(result);
            }
        }

        private ProgressDialog pDialog;

        private void ShowProgressDialog(string message)
        {
            // This guard stops a second Invoke from stacking another dialog while one is already
            // open.
            if (pDialog != null)
            {
                return;
            }
            var owner = Window.GetWindow(AssociatedObject);
            owner.IsEnabled = false;
            pDialog = new ProgressDialog()
            {
                IsIndeterminate = false,
                IsCancelable = true,
                Owner = owner,
                Message = message
            };
            pDialog.ProgressDialogCanceled += OnProgressDialogCanceled;
            pDialog.Show();
        }

        private void OnProgressDialogCanceled(object sender, System.EventArgs e)
        {
            VersionInfoRepository.SharedInstance().Cancel();
        }

        private void CloseProgressDialog()
        {
            if (pDialog != null)
            {
                pDialog.ForceClose();
                Window.GetWindow(AssociatedObject).IsEnabled = true;
            }
            pDialog = null;
        }
    }
}
