/*
 * A trigger action that passes the trigger's parameter to a bindable ICommand. It runs the command
 * only when the command is set and CanExecute returns true for that same parameter.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace GartaVia.Common.Actions
{
    /// <summary>
    /// ICommand を呼び出すアクション。
    /// </summary>
    class CallCommandAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty CallbackCommandProperty =
            DependencyProperty.Register("CallbackCommand", typeof(ICommand), typeof(CallCommandAction), new PropertyMetadata());

        public ICommand CallbackCommand
        {
            get { return (ICommand)GetValue(CallbackCommandProperty); }
            set { SetValue(CallbackCommandProperty, value); }
        }
        
        /// <summary>
        /// When the command is null or CanExecute returns false, the trigger quietly does nothing
        /// instead of throwing.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            if (CallbackCommand != null && CallbackCommand.CanExecute(parameter))
            {
                CallbackCommand.Execute(parameter);
            }
        }
    }
}
