/*
 * Holds a window Type and an ICommand as bindable properties of a Freezable message, and both
 * default to null.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GartaVia.Properties;

namespace GartaVia.Common.Messages
{
    class TransitionAsDialogMessage : Freezable
    {
        /// <summary>
        /// This stores a Type, not a window instance, and nothing here checks what kind of type it
        /// is.
        /// </summary>
        public static readonly DependencyProperty WindowTypeProperty =
            DependencyProperty.Register("WindowType", typeof(Type), typeof(TransitionAsDialogMessage), new PropertyMetadata());

        public static readonly DependencyProperty CallbackCommandProperty =
            DependencyProperty.Register("CallbackCommand", typeof(ICommand), typeof(TransitionAsDialogMessage), new PropertyMetadata());
        
        public Type WindowType
        {
            get { return (Type)GetValue(WindowTypeProperty); }
            set { SetValue(WindowTypeProperty, value); }
        }

        public ICommand CallbackCommand
        {
            get { return (ICommand)GetValue(CallbackCommandProperty); }
            set { SetValue(CallbackCommandProperty, value); }
        }
        
        /// <summary>
        /// Unlike CallbackCommandMessage, this class declares its own command property and has no
        /// InvokeCallback helper, so the command is only stored here.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new TransitionAsDialogMessage();
        }
    }
}
