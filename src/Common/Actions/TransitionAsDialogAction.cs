/*
 * Opens the Window subclass named by a TransitionAsDialogMessage as a modal dialog owned by the
 * hosting window. The window is created through reflection with its public parameterless
 * constructor, and the message's callback runs once the dialog closes.
 */
using GartaVia.Common.Messages;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Markup;

namespace GartaVia.Common.Actions
{
	[ContentProperty("Message")]
	class TransitionAsDialogAction : TriggerAction<DependencyObject>
	{
		public TransitionAsDialogMessage Message
		{
			get { return (TransitionAsDialogMessage)GetValue(MessageProperty); }
			set { SetValue(MessageProperty, value); }
		}
		public static readonly DependencyProperty MessageProperty =
			DependencyProperty.Register("Message", typeof(TransitionAsDialogMessage), typeof(TransitionAsDialogAction), new PropertyMetadata());

		protected override void Invoke(object parameter)
		{
			var message = parameter as TransitionAsDialogMessage;
			if (Message != null)
			{
				message = Message;
			}
			if (message == null)
			{
				return;
			}
			// A null type, a type that is not a Window subclass, or one without a public
			// parameterless constructor is ignored silently.
			if (message.WindowType == null || !message.WindowType.IsSubclassOf(typeof(Window)))
			{
				return;
			}
			ConstructorInfo constructor = message.WindowType.GetConstructor(Type.EmptyTypes);
			if (constructor == null)
			{
				return;
			}
			var window = (Window)constructor.Invoke(null);
			window.Owner = Window.GetWindow(AssociatedObject);
			window.ShowDialog();
			if (message.CallbackCommand != null)
			{
				// The callback receives the original trigger parameter, not the message taken from
				// the Message property.
				message.CallbackCommand.Execute(parameter);
			}
		}
	}
}
