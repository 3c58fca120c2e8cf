/*
 * A WPF control that holds the LCM item grid and a detail panel. Selecting a row pushes that item
 * into the panel. Translation relabels the grid headers first and then the panel.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using System.Windows.Controls;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.GUI
{
    /// <summary>
    /// Interaction logic for LcmOverviewControl.xaml
    /// </summary>
    public partial class LcmOverviewControl : UserControl
    {
        public LcmOverviewControl()
        {
            InitializeComponent();
        }

        internal void OnTranslation(string language)
        {
            colMachine.Header = Translation.GetString("colMachine", "Machine");
            colMode.Header = Translation.GetString("colMode", "Mode");
            // colName takes Text, while the other three take Header.
            colName.Text = Translation.GetString("colName", "Name");
            colValue.Header = Translation.GetString("colValue", "Value");

            detailLcmItemControl.Translate();
        }

        private void dgLcmItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection clears, which also clears the detail panel's
            // DataContext.
            detailLcmItemControl.DataContext = dgLcmItems.SelectedItem;
        }
    }
}
