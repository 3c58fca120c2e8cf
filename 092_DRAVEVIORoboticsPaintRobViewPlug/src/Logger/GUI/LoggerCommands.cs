/*
 * Exposes two shared WPF commands that forward to a single static LoggerViewModel: one toggles
 * logging and one requests an update. Each command is created lazily on first access and then
 * reused. Both can-execute checks report false until LoggerViewModel is assigned.
 */
using System.Windows.Controls;
using System.Windows.Input;

using DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.Model;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.GUI
{
    public static class LoggerCommands
    {
        private static ICommand _startLoggingCommand;
        private static ICommand _updateLoggingCommand;
        
        public static LoggerViewModel LoggerViewModel
        {
            get { return _loggerViewModel; }
            set { _loggerViewModel = value; }
        }
        static LoggerViewModel _loggerViewModel = null;
        public static ICommand StartLoggingCommand
        {
            get
            {
                if (_startLoggingCommand == null)
                {
                    // The lambdas read the static field when they run, not when they are created,
                    // so assigning a different view model later redirects the existing command.
                    _startLoggingCommand = new RelayCommand(x => { _loggerViewModel.StartStop(); },
                        p => { return (_loggerViewModel != null); });
                }
                return _startLoggingCommand;
            }
        }
        public static ICommand UpdateLoggingCommand
        {
            get
            {
                if (_updateLoggingCommand == null)
                {
                    _updateLoggingCommand = new RelayCommand(x => { _loggerViewModel.Update(); },
                        p => { return (_loggerViewModel != null); });
                }
                return _updateLoggingCommand;
            }
        }
    }
}
