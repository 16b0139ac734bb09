/*
 * Carries a URL string as a bindable Freezable message, and UrlString defaults to an empty string.
 */
using System.Windows;

namespace GartaVia.Common.Messages
{
    class OpenBrowserMessage : Freezable
    {
        public static readonly DependencyProperty UrlStringProperty =
            DependencyProperty.Register("UrlString", typeof(string), typeof(OpenBrowserMessage), new PropertyMetadata(string.Empty));

        public string UrlString
        {
            get { return (string)GetValue(UrlStringProperty); }
            set { SetValue(UrlStringProperty, value); }
        }
        
        /// <summary>
        /// Freezable clones through this method, so it must return a new instance of this exact
        /// type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new OpenBrowserMessage();
        }
    }
}
