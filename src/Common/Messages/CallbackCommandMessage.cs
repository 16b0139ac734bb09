using System.Windows;
using System.Windows.Input;

namespace GartaVia.Common.Messages
{
    /// <summary>
    /// 呼び出し先からの応答を実装するためのメッセージ。
    /// 
    /// 呼び出し元は CallbackCommand に Action を指定する。
    /// Action には呼び出し先で実行する処理を記述する。
    /// </summary>
    class CallbackCommandMessage : Freezable
    {
        public static readonly DependencyProperty CallbackCommandProperty =
            DependencyProperty.Register("CallbackCommand", typeof(ICommand), typeof(CallbackCommandMessage), new PropertyMetadata());

        public ICommand CallbackCommand
        {
            get { return (ICommand)GetValue(CallbackCommandProperty); }
            set { SetValue(CallbackCommandProperty, value); }
        }

        /// <summary>
        /// Runs the callback only when a command is set and it accepts this message as parameter;
        /// otherwise nothing happens, so the caller cannot tell the two cases apart.
        /// </summary>
        internal void InvokeCallback()
        {
            if (CallbackCommand != null && CallbackCommand.CanExecute(this))
            {
                CallbackCommand.Execute(this);
            }
        }

        /// <summary>
        /// Freezable requires this override; the message is cloned through it as its own type, so
        /// subclasses must keep a parameterless constructor.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)System.Activator.CreateInstance(GetType());
        }
    }
}
