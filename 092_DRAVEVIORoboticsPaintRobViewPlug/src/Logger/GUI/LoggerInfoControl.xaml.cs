/*
 * Code-behind for four WPF user controls whose layout comes from XAML. Two of them only load that
 * layout. The signal list turns a Delete key release into the selected signal's own delete
 * command. The signal tree hands a double-clicked server signal to the logger view model found in
 * its DataContext.
 */
using DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.Model;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.Server;
using System.Windows;
using System.Windows.Controls;
 
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.GUI
{  
    /// <summary>
    /// Interaction logic for LoggerInfoControl.xaml
    /// </summary>
    public partial class LoggerInfoControl : UserControl
    {
        public LoggerInfoControl()
        {
            InitializeComponent();
        }
    }
 
    /// <summary>
    /// Interaction logic for LoggerInfoTaskListControl.xaml
    /// </summary>
    public partial class LoggerInfoTaskListControl : UserControl
    {
        public LoggerInfoTaskListControl()
        {
            InitializeComponent();
        }
    }
 
    /// <summary>
    /// Interaction logic for LoggerSignalListControl.xaml
    /// </summary>
    public partial class LoggerSignalListControl : UserControl
    {
        public LoggerSignalListControl()
        {
            InitializeComponent();
        }
 
        /// <summary>
        /// Acts on key release; an empty selection or an item that isn't a SignalViewModel is
        /// ignored.
        /// </summary>
        private void lstSignals_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Delete)
            {
                var vm = lstSignals.SelectedItem as SignalViewModel;
                if (vm != null)
                    vm.DeleteCommand.Execute(null);
            }
        }
    }
 
    public partial class SignalTreeView : UserControl
    {
        public LoggerViewModel LoggerViewModel
        {
            // This is null whenever DataContext is not a LoggerViewModel, so callers must check
            // it.
            get { return DataContext as LoggerViewModel; }
        }
 
        public SignalTreeView()
        {
            InitializeComponent();
        }
 
        private void trvSignalView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var selectedItem = trvSignalView.SelectedItem as ServerSignalViewModel;
            // A double-click on an item that isn't a ServerSignalViewModel, or with no logger
            // bound, adds nothing.
            if (selectedItem != null && LoggerViewModel!=null)
            {
                LoggerViewModel.AddSignal(selectedItem);
            }
        }
    }
}
