/*
 * Opens or closes an indeterminate, non-cancelable progress dialog depending on the incoming
 * message's IsShow flag, and disables the owner window while the dialog is shown. The single
 * pDialog field links the two requests: a show while a dialog is open is ignored, and a close with
 * none open only clears the field.
 */
using GartaVia.Common.Messengers;
using GartaVia.Views;
using System.Windows;
using System.Windows.Interactivity;

namespace GartaVia.Common.Actions
{
	class LoadingDialogMessageAction : TriggerAction<DependencyObject>
	{
		protected override void Invoke(object parameter)
		{
			var message = parameter as LoadingDialogMessageEventArgs;
			if (message == null)
			{
				return;
			}
			if (message.IsShow)
			{
				ShowProgressDialog(message.Message);
			}
			else
			{
				CloseProgressDialog();
			}
		}

		private ProgressDialog pDialog;

		private void ShowProgressDialog(string message)
		{
			if (pDialog != null)
			{
				return; 
			}
			var owner = Window.GetWindow(AssociatedObject);
			owner.IsEnabled = false;
			pDialog = new ProgressDialog()
			{
				IsIndeterminate = true,
				IsCancelable = false,
				Owner = owner,
				Message = message
			};
			pDialog.Show();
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
