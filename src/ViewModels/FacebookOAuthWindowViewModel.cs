/*
 * Holds the access token left behind by the Facebook sign-in window; requestOAuth reads it after
 * the dialog closes, and null means none.
 */
using Microsoft.Win32;

namespace GartaVia.ViewModels
{
    class FacebookOAuthWindowViewModel
    {
        private string _Token;
        public string Token
        {
            get
            {
                return _Token;
            }
            set
            {
                if (_Token != value)
                {
                    _Token = value;
                }
            }
        }
    }
}
