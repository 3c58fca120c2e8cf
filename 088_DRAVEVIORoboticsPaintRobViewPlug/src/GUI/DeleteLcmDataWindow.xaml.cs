/*
 * Dialog that lists machine names in a combo box. The caller translates it, binds the names, shows
 * it, and after OK reads the chosen name from SelectedMachine.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.GUI
{
    /// <summary>
    /// Interaction logic for DeleteLcmData.xaml
    /// </summary>
    public partial class DeleteLcmDataWindow : Window
    {
       /// <summary>
       /// Stays null until OK is clicked with a machine selected.
       /// </summary>
       string _selectedMachine;
        public DeleteLcmDataWindow()
        {
            InitializeComponent();
        }

        internal void Translate()
        {
            Title = Translation.GetString("titleDeleteData", "Delete Data");
            lblDeleteMachine.Content = Translation.GetString("lblDeleteMachine", "Delete selected machine from database:");
            btnOk.Content = Translation.GetString("btnOk", "Ok");
            btnCancel.Content = Translation.GetString("btnCancel", "Cancel");
        }

        /// <summary>
        /// A null or empty list leaves the combo box unbound; otherwise the first name is
        /// preselected.
        /// </summary>
        internal void Databind(List<string> machines)
        {
            if (machines != null && machines.Any())
            {
                cbMachineNames.ItemsSource = machines;
                cbMachineNames.SelectedIndex = 0;
            }
        }

        internal string SelectedMachine
        {
            get { return _selectedMachine; }
        }

        /// <summary>
        /// DialogResult becomes true even when nothing is selected, so callers must check
        /// SelectedMachine for null.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (cbMachineNames.SelectedItem != null)
            {
                _selectedMachine = cbMachineNames.SelectedItem.ToString();
            }

            DialogResult = true;
        }
    }
}
