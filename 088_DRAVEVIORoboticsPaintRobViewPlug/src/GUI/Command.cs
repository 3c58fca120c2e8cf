using System;
using System.Windows.Input;


namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.GUI
{
    public class Command : ICommand
    {
        // event handler required by ICommand
        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Subscribing to RequerySuggested makes WPF re-evaluate CanExecute whenever input
                // or focus changes, so no manual raise is needed.
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }


        // delegate to determine if the target method can run
        public delegate bool ICommandOnCanExecute(object parameter);
        // target method to run
        public delegate void ICommandOnExecute(object parameter);


        // private variables
        private ICommandOnExecute _execute;
        /// <summary>
        /// Both delegates are called without a null check, so callers must pass a CanExecute
        /// delegate as well as an Execute one.
        /// </summary>
        private ICommandOnCanExecute _canExecute;
        

        // constructor to set the two methods
        public Command(ICommandOnExecute onExecuteMethod, ICommandOnCanExecute onCanExecuteMethod )
        {
            _execute = onExecuteMethod;
            _canExecute = onCanExecuteMethod;
        }

        // method to determine if our Execute method can be run
        public bool CanExecute(object parameter)
        {
            return _canExecute(parameter);
        }

        // the method to run
        public void Execute(object parameter)
        {
            _execute(parameter);
        }

    }
}
