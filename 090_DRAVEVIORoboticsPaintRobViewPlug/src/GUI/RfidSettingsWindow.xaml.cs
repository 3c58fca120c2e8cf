/*
 * Dialog that lists the RFID settings of the controllers and saves or discards them. LoadData must
 * run before Save is clicked, because it creates the view model that the Save handler uses.
 * Translate sets all visible texts, and when no controller has the file the list is replaced by a
 * notice and Save is disabled.
 */
using System.Windows;
using System.Windows.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid.GUI
{
    public partial class RfidSettingsWindow : Window
    {
        RfidConfigVm _configVm;

        public RfidSettingsWindow()
        {
            InitializeComponent();
        }


        /// <summary>
        /// A new view model replaces any earlier one, and it becomes the DataContext before it is
        /// filled, so the bound list follows the items as they are added.
        /// </summary>
        internal void LoadData()
        {
            _configVm = new RfidConfigVm();
            DataContext = _configVm;

            _configVm.GetData();

            // With nothing to edit, the Save button is disabled, so Button_Click cannot run on an
            // empty list.
            if (_configVm.Items.Count == 0)
            {
                tbNoRfid.Visibility = Visibility.Visible;
                itmsRFID.Visibility = Visibility.Collapsed;
                btnSave.IsEnabled = false;
            }
        }

        /// <summary>
        /// Each call pairs a translation key with its English text for the same control.
        /// </summary>
        internal void Translate()
        {
            Title = Translation.GetString("rfidSettingsWindowTitle", "Rfid Settings");
            tbControllers.Text = Translation.GetString("tbControllers", "Controllers:");
            tbNoRfid.Text = Translation.GetString("tbNoRfid", "Found no controllers with rfid.sys installed");
            tbWarmStartRequired.Text = Translation.GetString("tbWarmStartRequired", "A warmstart of controller is required for changes to take effect");
            btnSave.Content = Translation.GetString("btnSave", "Save");
            btnCancel.Content = Translation.GetString("btnCancel", "Cancel");
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

            // The warm-start notice appears only when at least one file reports a change; the
            // window closes in both cases.
            if (_configVm.SaveAll())
            {
                MessageBox.Show(
                    Translation.GetString("FilesSavedText", "A warmstart of controller is required for changes to take affect"),
                    Translation.GetString("FilesSavedCaption", "Files saved"),
                    MessageBoxButton.OK);
            }
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
