/*
 * A WPF menu control that shows some of five startup options depending on a controller status and
 * reports the chosen option to subscribers. SetState moves itself onto the UI thread, hides every
 * option, then shows three for StartedBySoftPLC or two for WaitingForFurtherStartupAction; any
 * other status leaves all of them hidden. Each option's mouse-up handler raises OnButtonClicked
 * with a StartupMode, and a shared hover handler swaps the option's border background between two
 * resource brushes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl
{
    /// <summary>
    /// Interaction logic for StartProductionMenu.xaml
    /// </summary>
    public partial class StartProductionMenu : UserControl
    {
        #region Events

        // Event trigged when button (menu item) is clicked.
        private EventHandler<StartProductionMenuEventArgs> _onButtonClicked;
        public event EventHandler<StartProductionMenuEventArgs> OnButtonClicked
        {
            add
            {
                // A handler already in the invocation list is skipped, so subscribing the same
                // delegate twice still gives one call per click.
                if (_onButtonClicked == null || !_onButtonClicked.GetInvocationList().Contains(value))
                    _onButtonClicked += value;
            }
            remove
            {
                _onButtonClicked -= value;
            }
        }

        #endregion

        #region Construction / destruction / start-up / shut-down

        /// <summary>
        /// Constructor
        /// </summary>
        public StartProductionMenu()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// This delegate type lets SetState be queued on the dispatcher together with its status
        /// argument.
        /// </summary>
        delegate void InvokeMethodDelegate(Status status);

        /// <summary>
        /// Set state depending on PaintControllerStatus
        /// </summary>
        /// <param name="status"></param>
        internal void SetState(Status status)
        {
            // Make sure we are executing in the UI-thread.
            if (!mainGrid.Dispatcher.CheckAccess())
            {
                // Use delegates when call the function from the real-time worker thread.
                mainGrid.Dispatcher.BeginInvoke(new InvokeMethodDelegate(SetState), status);
                // BeginInvoke only queues the call, so the caller returns before the visibilities
                // change; the queued SetState later runs this same method on the UI thread.
                return;
            }

            // Collapsing everything first stops options from an earlier state from lingering; for
            // example, going from StartedBySoftPLC to WaitingForFurtherStartupAction leaves only
            // startProduction and homeStartProduction visible.
            continueProduction.Visibility = Visibility.Collapsed;
            unloadJobHomeProduction.Visibility = Visibility.Collapsed;
            unloadJobProduction.Visibility = Visibility.Collapsed;
            startProduction.Visibility = Visibility.Collapsed;
            homeStartProduction.Visibility = Visibility.Collapsed;

            if (status == Status.StartedBySoftPLC)
            {
                continueProduction.Visibility = Visibility.Visible;
                unloadJobHomeProduction.Visibility = Visibility.Visible;
                unloadJobProduction.Visibility = Visibility.Visible;
            }
            
            if (status == Status.WaitingForFurtherStartupAction)
            {
                startProduction.Visibility = Visibility.Visible;
                homeStartProduction.Visibility = Visibility.Visible;
            }
        }

        #endregion

        #region Event eventhandler

        private void continueProduction_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FireOnButtonClicked(StartupMode.Continue);
        }

        private void unloadJobHomeProduction_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FireOnButtonClicked(StartupMode.CancelHome);
        }

        private void unloadJobProduction_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FireOnButtonClicked(StartupMode.Cancel);
        }

        private void startProduction_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // This sends the same Continue mode as continueProduction, so a subscriber cannot tell
            // the two options apart from the event arguments.
            FireOnButtonClicked(StartupMode.Continue);
        }

        private void homeStartProduction_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // This sends CancelHome, like unloadJobHomeProduction.
            FireOnButtonClicked(StartupMode.CancelHome);
        }

        #endregion

        #region OnHandler Functions

        private void FireOnButtonClicked(StartupMode startupMode)
        {
            // With no subscriber the field is null and a click does nothing.
            if (_onButtonClicked != null)
            {
                _onButtonClicked(this, new StartProductionMenuEventArgs(startupMode));
            }
        }

        #endregion

        #region Other Events
        // Change the background color when mouse is over border.
        private void button_MouseOver(object sender, MouseEventArgs e)
        {
            Border b = sender as Border;
            if (b != null)
            {
                // One handler serves both mouse enter and leave, and IsMouseOver decides which
                // brush applies; if a resource is not a LinearGradientBrush, the cast yields null
                // and the background is cleared.
                if (b.IsMouseOver)
                    b.Background = this.FindResource("MouseOverBackground") as LinearGradientBrush;
                else
                    b.Background = this.FindResource("DefaultBackground") as LinearGradientBrush;
            }
        }

        #endregion
    }
}
