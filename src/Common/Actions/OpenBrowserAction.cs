/*
 * Opens the URL from an OpenBrowserMessage by passing it to Process.Start.
 */
using GartaVia.Common.Messages;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Markup;

namespace GartaVia.Common.Actions
{
	[ContentProperty("Message")]
	class OpenBrowserAction : TriggerAction<DependencyObject>
	{
		public OpenBrowserMessage Message
		{
			get { return (OpenBrowserMessage)GetValue(MessageProperty); }
			set { SetValue(MessageProperty, value); }
		}
		public static readonly DependencyProperty MessageProperty =
			DependencyProperty.Register("Message", typeof(OpenBrowserMessage), typeof(OpenBrowserAction), new PropertyMetadata());

		protected override void Invoke(object parameter)
		{
			var message = parameter as OpenBrowserMessage;
			// A Message set in XAML takes precedence over the trigger's parameter; a missing
			// message or an empty URL does nothing.
			if (Message != null)
			{
				message = Message;
			}
			if (message == null || string.IsNullOrEmpty(message.UrlString))
			{
				return;
			}
			Process.Start(message.UrlString);
		}
	}
}
