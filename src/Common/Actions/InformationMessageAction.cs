/*
 * Shows a modal OK message box over the window that hosts the associated element. Title, text and
 * icon come from an InformationMessageEventArgs parameter; any other parameter type is ignored.
 */
using GartaVia.Common.Messengers;
using System.Windows;
using System.Windows.Interactivity;

namespace GartaVia.Common.Actions
{
	class InformationMessageAction : TriggerAction<DependencyObject>
	{
		protected override void Invoke(object parameter)
		{
			var message = parameter as InformationMessageEventArgs;
			if (message == null)
			{
				return;
			}
			MessageBox.Show(Window.GetWindow(AssociatedObject), message.Message, message.Title, MessageBoxButton.OK, message.Icon);
		}
	}
}
