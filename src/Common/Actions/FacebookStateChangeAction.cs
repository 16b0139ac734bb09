/*
 * Switches the Facebook sign-in state from a XAML trigger. If FacebookUpLoader holds a session and
 * an account name is stored, it signs out; otherwise it runs sign-in. The result is then shown in
 * a message box owned by the window that hosts the associated element.
 */
using System.Windows;

using GartaVia.Models.MediaInfo;
using System.Windows.Interactivity;

using System;
using GartaVia.Common;

namespace GartaVia.Common.Actions
{
    class FacebookStateChangeAction : TriggerAction<DependencyObject>
    {
        /// <summary>
        /// A new uploader is made on each call, but it still sees the current session because the
        /// token and user id are static. Each handler is attached before the call because oAuth and
        /// revokeToken both raise their completion event before they return.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            var media = new FacebookUpLoader();
            if (FacebookUpLoader.FacebookOAuthState() && UserSettings.GetFacebookAccountName() != null )
            {
                media.RevokeCompleted += OnRevokeCompleted;
                media.revokeToken();
            }
            else
            {
                media.OAuthCompleted += OnOAuthCompleted;
                media.oAuth();
            }
        }

        private void OnRevokeCompleted(object sender, EventArgs e)
        {
            RevokeEventArgs re = (RevokeEventArgs)e;
            if (re.Succeeded && re.exception == null)
            {
                DisplayInfoMessage("サインアウトが完了しました。");
            }
            else
            {
                DisplayErrorMessage("サインアウト中にエラーが発生しました。");
            }
        }

        private void OnOAuthCompleted(object sender, EventArgs e)
        {
            // The cast expects the event to carry OAuthEventArgs; sign-in counts as failed if
            // Succeeded is false or an exception is set.
            OAuthEventArgs oe = (OAuthEventArgs)e;
            // サインインの成否でエラーを表示
            if (oe.Succeeded && oe.exception == null)
            {
                DisplayInfoMessage("サインインが完了しました。");
            }
            else
            {
                DisplayErrorMessage(Properties.Languages.ErrorMessageFacebookOAuthFailed);
            }
        }

        private void DisplayErrorMessage(string message)
        {
            MessageBox.Show(Window.GetWindow(this.AssociatedObject), message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        // 情報表示
        private void DisplayInfoMessage(string message)
        {
            MessageBox.Show(Window.GetWindow(this.AssociatedObject), message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
