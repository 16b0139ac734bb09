/*
 * Toggles the YouTube sign-in from one trigger. If OAuth state is present and an account name is
 * stored, it revokes the token; otherwise it starts OAuth. Each path reports the outcome in a
 * message box through its own completion event.
 */
using GartaVia.Models.MediaInfo;
using GartaVia.Properties;
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace GartaVia.Common.Actions
{
    class YouTubeStateChangeAction : TriggerAction<DependencyObject>
    {
        protected override void Invoke(object parameter)
        {
            // A new uploader is created on each invoke and used for only one operation.
            SNSUpLoader uploader = new YouTubeUpLoader();

            // Both checks must pass for a sign-out; otherwise a sign-in is started.
            if (YouTubeUpLoader.YouTubeOAuthState() && Settings.Default.YoutubeAccountName != null)
            {
                uploader.RevokeCompleted += OnRevokeCompleted;
                uploader.revokeToken();
            }
            else
            {
                uploader.OAuthCompleted += OnOAuthCompleted;
                uploader.oAuth();
            }
        }

        private void OnRevokeCompleted(object sender, EventArgs e)
        {
            RevokeEventArgs args = (RevokeEventArgs)e;
            // Counts as success only when Succeeded is true and no exception was reported.
            if (args.Succeeded == true  && args.exception == null)
            {
                DisplayInfoMessage(Languages.SNSDialogMessageSignOutCompleted);
            }
            else
            {
                DisplayErrorMessage(Languages.SNSDialogMessageSignOutError);
            }
      }

        private void OnOAuthCompleted(object sender, EventArgs e)
        {
            OAuthEventArgs args = (OAuthEventArgs)e;

            if (args.Succeeded == true && args.exception == null)
            {
                DisplayInfoMessage(Languages.SNSDialogMessageSignInCompleted);
            }
            else
            {
                DisplayErrorMessage(Languages.ErrorMessageYoutubeOAuthFailed);
            }
        }

        private void DisplayErrorMessage(string message)
        {
            Window window = Window.GetWindow(AssociatedObject);
            MessageBox.Show(window, message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
        }


        private void DisplayInfoMessage(string message)
        {
            Window window = Window.GetWindow(AssociatedObject);
            MessageBox.Show(window, message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
