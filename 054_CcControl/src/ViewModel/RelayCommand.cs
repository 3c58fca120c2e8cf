/*
 * An ICommand that runs a given delegate, with an optional predicate that decides whether it may
 * run. A command with no predicate can always execute. Change notification is tied to WPF's
 * CommandManager.RequerySuggested, so the command's state is re-queried when WPF decides to
 * re-query, and no manual raise is needed.
 */
using System;
using System.Diagnostics; // for DebuggerStepThrough
using System.Windows.Input;

namespace CcControl.ViewModel
{

    public class RelayCommand : ICommand
    {
        readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // Execute calls the delegate without a null check, so a null delegate is rejected here
            // instead.
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _execute = execute;
            _canExecute = canExecute;
        }


        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
