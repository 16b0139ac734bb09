/*
 * Shows either a folder picker or a file-open dialog, as described by an OpenFileDialogMessage.
 * The chosen path, or null on cancel, is written into the message's ResultPath, and then the
 * message's callback is invoked. The requester therefore reads the result inside that callback.
 */
using GartaVia.Common.Dialog;
using GartaVia.Common.Messages;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Markup;

namespace GartaVia.Common.Actions
{
	[ContentProperty("Message")]
	class OpenFileDialogAction : TriggerAction<DependencyObject>
	{
		public OpenFileDialogMessage Message
		{
			get { return (OpenFileDialogMessage)GetValue(MessageProperty); }
			set { SetValue(MessageProperty, value); }
		}
		public static readonly DependencyProperty MessageProperty =
			DependencyProperty.Register("Message", typeof(OpenFileDialogMessage), typeof(OpenFileDialogAction), new PropertyMetadata());

		protected override void Invoke(object parameter)
		{
			var message = parameter as OpenFileDialogMessage;
			if (Message != null)
			{
				message = Message;
			}
			if (message == null)
			{
				return;
			}
			// The fallback to the user's Personal (Documents) folder is only used by the file
			// dialog; the folder picker below is never given an initial directory.
			string initialDirectory = message.InitialDirectory;
			if (string.IsNullOrEmpty(initialDirectory))
			{
				initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			}
			if (message.IsFolder)
			{
				var picker = new OpenFolderDialog()
				{
					Description = message.Description,
					ShowNewFolderButton = false
				};
				var result = picker.ShowDialog();
				message.ResultPath = (result == true) ? picker.SelectedPath : null;
			}
			else
			{
				var opener = new OpenFileDialog()
				{
					InitialDirectory = initialDirectory,
					Filter = message.Filter,
					Title = message.Title,
				};
				var result = opener.ShowDialog();
				message.ResultPath = (result == true) ? opener.FileName : null;
			}
			// This runs after both branches, so the callback also fires on cancel, with ResultPath
			// null.
			message.InvokeCallback();
		}
	}
}
