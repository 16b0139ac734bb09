/*
 * Guards a window's Closing event with a message box. When IsInquiry is true, it either blocks
 * closing with an information box or asks Yes or No. A No answer cancels the close; a Yes answer
 * lets the window close once its DataContext has been disposed. When IsInquiry is false, the
 * action does nothing.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interactivity;

namespace GartaVia.Common.Actions
{
    class WindowClosingAction : TriggerAction<Window>
    {
        /// <summary>
        /// Defaults to true; setting it to false turns Invoke into a no-op.
        /// </summary>
        public static readonly DependencyProperty IsInquiryProperty = DependencyProperty.Register(
            "IsInquiry", typeof(Boolean),  typeof(WindowClosingAction),
            new UIPropertyMetadata() { DefaultValue = true });

        /// <summary>
        /// When true, the window cannot be closed and the user only gets an OK box.
        /// </summary>
        public static readonly DependencyProperty IsClosingDisabledProperty = DependencyProperty.Register(
                "IsClosingDisabled", typeof(Boolean), typeof(WindowClosingAction),
                new UIPropertyMetadata() { DefaultValue = false });

        /// <summary>
        /// Used as the caption of both message boxes.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(WindowClosingAction),
            new UIPropertyMetadata() { DefaultValue = string.Empty });

        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
            "Message", typeof(string), typeof(WindowClosingAction),
            new UIPropertyMetadata() { DefaultValue = string.Empty });

        public bool IsInquiry
        {
            get
            {
                return (bool)GetValue(IsInquiryProperty);
            }
            set
            {
                SetValue(IsInquiryProperty, value);
            }
        }

        public bool IsClosingDisabled
        {
            get
            {
                return (bool)GetValue(IsClosingDisabledProperty);
            }
            set
            {
                SetValue(IsClosingDisabledProperty, value);
            }
        }

        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        public string Message
        {
            get
            {
                return (string)GetValue(MessageProperty);
            }
            set
            {
                SetValue(MessageProperty, value);
            }
        }

        /// <summary>
        /// Requires the Closing event's CancelEventArgs as its parameter. Setting Cancel on it
        /// keeps the window open.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            Window ownWindow = Window.GetWindow(AssociatedObject);

            if (IsInquiry)
            {
                CancelEventArgs e = parameter as CancelEventArgs;
                if (e == null) { throw new InvalidOperationException("WindowClosingAction can be used only when the Closing event is specified in EventTrigger."); }

                // Display Close guard dialog.
                if (IsClosingDisabled)
                {
                    // The message box has no owner; ownWindow is used only for its DataContext.
                    MessageBox.Show(Message, Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    e.Cancel = true;
                }
                else
                {
                    MessageBoxResult result = MessageBox.Show(Message, Title, MessageBoxButton.YesNo);
                    // A YesNo box returns only Yes or No, so every answer except No lets the
                    // window close.
                    if (result == MessageBoxResult.No)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        // 閉じる前に、ViewModelを破棄します。
                        IDisposable disposable = ownWindow.DataContext as IDisposable;
                        if (disposable != null) { disposable.Dispose(); }
                    }
                }
            }
        }
    }
}
