/*
 * Wraps a parameterless action and an optional predicate as a WPF ICommand. The command parameter
 * is ignored in both directions. CanExecuteChanged forwards subscriptions to
 * CommandManager.RequerySuggested, so WPF re-queries the predicate by itself.
 */
using System;
using System.Windows.Input;
namespace GartaVia.Common.Commands
{
    public class DelegateCommand : ICommand
    {
        private Action execute;
        private Func<bool> canExecute;

        public bool CanExecute(object parameter)
        {
            // A null predicate means the command is always enabled.
            return (null == canExecute) || (canExecute());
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

        public void Execute(object parameter)
        {
            execute();
        }

        public DelegateCommand(Action execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }
    }
}
