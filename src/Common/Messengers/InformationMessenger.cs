/*
 * Lets a view model ask the view to show a message box. Raise packs title, message and icon into
 * InformationMessageEventArgs and passes them to Raised subscribers; MessageTrigger attaches by
 * that event name.
 */
using System;
using System.Windows;

namespace GartaVia.Common.Messengers
{
    public class InformationMessenger
    {
        public event EventHandler<InformationMessageEventArgs> Raised;

        public void Raise(string title, string message, MessageBoxImage icon)
        {
            // With no subscriber, the message is dropped without any error.
            if (Raised != null) 
            {
                Raised(this, new InformationMessageEventArgs(title, message, icon));
            }
        }
    }
    public class InformationMessageEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public MessageBoxImage Icon { get; set; }

        public InformationMessageEventArgs(string title, string message, MessageBoxImage icon)
        {
            this.Title = title;
            this.Message = message;
            this.Icon = icon;
        }
    }
}
