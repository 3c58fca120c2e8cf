/*
 * Hosts the logger view: Databind supplies the view model as data context and shared command
 * target, the start and update buttons forward to it, and Dispose releases it.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.Model;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.GUI
{
    /// <summary>
    /// Interaction logic for LoggerControl.xaml
    /// </summary>
    public partial class LoggerControl : UserControl, IDisposable
    {
        /// <summary>
        /// Stays null until Databind runs, and the button handlers expect it to be set.
        /// </summary>
        private LoggerViewModel _loggerViewModel;

        public LoggerControl()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
            // Skips disposal when Databind was never called.
            if (_loggerViewModel != null)
            {
                _loggerViewModel.Dispose();
            }
        }

        internal void Databind(LoggerViewModel loggerViewModel)
        {
            // Overwrites the static LoggerCommands target, so the most recently bound control
            // receives command calls.
            _loggerViewModel = loggerViewModel;

            // workaround for not passing an object instance to an XAML command binding
            LoggerCommands.LoggerViewModel = _loggerViewModel;
            this.DataContext = _loggerViewModel;
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            _loggerViewModel.StartStop();

            
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            _loggerViewModel.Update();
        }

    }
}
