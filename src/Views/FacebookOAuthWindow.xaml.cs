using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Shapes;
using System.Text.RegularExpressions;
using GartaVia.ViewModels;

namespace GartaVia.Views
{
    /// <summary>
    /// Lógica de interacción para FacebookOAuthWindow.xaml
    /// </summary>
    public partial class FacebookOAuthWindow : Window
    {
        private const string app_id = "YOUR_FACEBOOK_APP_ID";
        private const string redirect_url = "https://www.facebook.com/connect/login_success.html";
        public FacebookOAuthWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string success_url = "https://www.facebook.com/dialog/oauth?" +
                "client_id=" + app_id + "&redirect_uri=" + redirect_url + "&" +
                "scope=publish_actions&response_type=token";
            // The login dialog returns to the redirect address, which browser_Navigated watches
            // for.
            browser.Navigate(success_url);
        }

        private void browser_Navigated(object sender, NavigationEventArgs e)
        {
            Console.WriteLine("DEBUG> " + e.Uri.GetLeftPart(UriPartial.Path));
            // Reaching the blank page ends the dialog. Setting DialogResult requires the window to
            // have been opened with ShowDialog.
            if (Regex.IsMatch(e.Uri.ToString(), "^https://www.facebook.com/connect/blank.html"))
            {
                DialogResult = true;
                this.Close();
            }

            if (Regex.IsMatch(e.Uri.ToString(), "^https://www.facebook.com/connect/login_success.html"))
            {
                // The token sits in the fragment, not the query: "#access_token=abc&expires_in=60"
                // gives "abc". A fragment without a token (a cancelled or declined login) gives
                // null, which the caller takes as a failed sign-in.
                Match match = Regex.Match(e.Uri.Fragment, "^#access_token=([^&]+)");
                string token = match.Success ? match.Groups[1].Value : null;
                // The token only reaches the view model when the caller has set a DataContext of
                // this type; otherwise it is dropped.
                FacebookOAuthWindowViewModel vm = DataContext as FacebookOAuthWindowViewModel;
                if (vm != null)
                {
                    vm.Token = token;
                }
            }
        }

    }
}
