/*
 * A modal WPF dialog for choosing which machines are visible. The caller binds a list of
 * MachineVm, translates the labels and shows the dialog. On OK the caller reads the same list
 * instance back through Machines.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.GUI
{
    /// <summary>
    /// Interaction logic for FilterSetupWindow.xaml
    /// </summary>
    public partial class FilterSetupWindow : Window
    {
        public FilterSetupWindow()
        {
            InitializeComponent();
        }

        internal void Translate()
        {
            Title = PluginAPI.Localization.Translation.GetString("titleFilterSetup", "Filter Setup");
            lblSelectMachines.Content = PluginAPI.Localization.Translation.GetString("lblSelectMachines", "Select machines to display:");
            colMachine.Header = PluginAPI.Localization.Translation.GetString("colMachine", "Machine");
            colVisible.Header = PluginAPI.Localization.Translation.GetString("colVisible", "Visible");
            btnOk.Content = PluginAPI.Localization.Translation.GetString("btnOk", "Ok");
            btnCancel.Content = PluginAPI.Localization.Translation.GetString("btnCancel", "Cancel");
        }

        internal void Databind(List<MachineVm> machines)
        {
            // A null or empty list leaves DataContext unchanged, so on a fresh window Machines
            // then returns null.
            if (machines != null && machines.Any())
            {
                DataContext = machines;
            }
        }

        internal List<MachineVm> Machines
        {
            // The as-cast yields null whenever DataContext is not a List<MachineVm>.
            get { return DataContext as List<MachineVm>; }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal window closes it and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
