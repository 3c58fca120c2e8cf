/*
 * Shows a trigger view model's data in a tabbed panel, sets its captions from localized strings on
 * request, passes Refresh clicks to the view model, and limits typing in the value box to digits,
 * dots and minus signs.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer
{
    public partial class TriggerViewerControl
    {
        private readonly GraphControl.TriggerEngineVm _triggerEngineVm;

        public TriggerViewerControl(GraphControl.TriggerEngineVm triggerEngineVm)
        {
            InitializeComponent();
            _triggerEngineVm = triggerEngineVm;
            // XAML bindings resolve against the view model, while the field keeps a typed
            // reference for the Refresh handler.
            DataContext = triggerEngineVm;
        }

        public void Translate()
        {
            tabSearch.Header = Translation.GetString("tabSearch", "Search");
            tabTriggers.Header = Translation.GetString("tabTriggers", "Triggers");

            lblSignal.Content = Translation.GetString("lblSignal", "Signal:");
            lblOperation.Content = Translation.GetString("lblOperation", "Operation:");
            lblValue.Content = Translation.GetString("lblValue", "Value:");
            btnSearch.Content = Translation.GetString("btnSearch", "Search");
            btnRefresh.Content = Translation.GetString("btnRefresh", "Refresh");
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            _triggerEngineVm.Refresh();
        }

        private void txtValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the typed text before the box inserts it.
            e.Handled = !IsTextAllowed(e.Text);
        }

        private static bool IsTextAllowed(string text)
        {
            // A match means some character other than a digit, '.' or '-' is present; "-1.5"
            // passes, while "1e3" fails on the 'e'.
            Regex regex = new Regex(@"[^0-9.-]+"); //regex that matches disallowed text
            return !regex.IsMatch(text);
        }
    }
}
