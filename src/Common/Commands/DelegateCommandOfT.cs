/*
 * Typed variant of DelegateCommand. Execute passes the command parameter to an Action<T>, while
 * the enable predicate still takes no argument. CanExecuteChanged is again tied to
 * CommandManager.RequerySuggested.
 */
using System;
using System.Windows.Input;
namespace GartaVia.Common.Commands
{
    class DelegateCommand<T> : ICommand
    {
        private Action<T> execute;
        private Func<bool> canExecute;

        public bool CanExecute(object parameter)
        {
            return (canExecute == null) || (canExecute());
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }

            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        public void Execute(T parameter)
        {
            execute(parameter);
        }

        void ICommand.Execute(object parameter)
        {
            // A null parameter becomes default(T), so a value-type T receives 0 or false instead
            // of failing to unbox. Any other value is cast to T, which throws InvalidCastException
            // when the runtime type does not fit.
            if (null == parameter)
            {
                execute(default(T));
            }
            else
            {
                execute((T)parameter);
            }
        }

        public DelegateCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action<T> execute, Func<bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }
    }
}
