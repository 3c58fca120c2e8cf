/*
 * Code-behind for a context menu with two labels that act as buttons: acknowledge all log entries
 * and clear the log. Their enabled state follows OperatorLog.OnLogChanged, whose handler moves
 * onto the UI thread when needed. Clicks call AcknowledgeAll or ClearLog on the main window's
 * operator log, and mouse-over swaps label backgrounds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DRAVEVIO.Robotics.Paint.RobView.InternalPlugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView
{
    /// <summary>
    /// Interaction logic for OperatorLogContextMenu.xaml
    /// </summary>
    public partial class OperatorLogContextMenu : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public OperatorLogContextMenu()
        {
            InitializeComponent();

            // The subscription is made once per instance and is not removed anywhere in this
            // class.
            OperatorLog.OnLogChanged += new EventHandler<OperatorLogEventArgs>(_operatorLog_OnLogChanged);
        }

        private delegate void EnableButtonsDelegate(object sender, OperatorLogEventArgs e);
        void _operatorLog_OnLogChanged(object sender, OperatorLogEventArgs e)
        {
            // The event can be raised off the UI thread. In that case the handler queues itself
            // through BeginInvoke with the same arguments and returns, and the labels are updated
            // later on the dispatcher thread.
            if (!clearLog.Dispatcher.CheckAccess())
            {
                clearLog.Dispatcher.BeginInvoke(new EnableButtonsDelegate(_operatorLog_OnLogChanged), sender, e);
                return;
            }
            clearLog.IsEnabled = e.EnableClearLog;
            acknowledgeAll.IsEnabled = e.EnableAcknowledge;
        }

        private void Label_MouseOver(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Label lbl = sender as Label;
            if(lbl != null)
            {
                if (lbl.IsMouseOver)
                {
                    lbl.Background = Brushes.Gainsboro;
                }
                else
                {
                    // On mouse-leave, the label gets the "DefaultBackground" resource back; if
                    // that resource is not a LinearGradientBrush, the background becomes null.
                    lbl.Background = this.FindResource("DefaultBackground") as LinearGradientBrush;
                }
            }
        }

        private void acknowledgeAll_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MainForm.theRobView._operatorLog.AcknowledgeAll();
        }

        private void clearLog_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MainForm.theRobView._operatorLog.ClearLog();
        }
    }
}
