/*
 * Modal dialog that shows one LcmDeviceVm through its DataContext. The caller binds the item,
 * translates the labels, picks one of the view, reset or delete modes to set the title and
 * description, and then shows it. Whether OK was clicked comes back as DialogResult.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using System;
using System.Windows;
using System.Windows.Media;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.GUI
{
    /// <summary>
    /// Interaction logic for DetailLcmItemWindow.xaml
    /// </summary>
    public partial class DetailLcmItemWindow : Window
    {
        public DetailLcmItemWindow()
        {
            InitializeComponent();
        }

        internal void Translate()
        {
            btnCancel.Content = Translation.GetString("btnCancel", "Cancel");
            btnOk.Content = Translation.GetString("btnOk", "Ok");
            lblMachine.Text = Translation.GetString("lblMachine", "on machine:");
            lblcreated.Text = Translation.GetString("lblcreated", "created:");
            lbllastUpdate.Text = Translation.GetString("lbllastUpdate", "last updated:");
            lblLimit.Text = Translation.GetString("lblLimit", "limit:");
            lblCurrValue.Text = Translation.GetString("lblCurrValue", "current value:");
            lblSamples.Text = Translation.GetString("lblSamples", "samples:");
        }

        /// <summary>
        /// Must run before ResetMode, which reads the name from this DataContext.
        /// </summary>
        internal void Databind(LcmDeviceVm selectedItem)
        {
            DataContext = selectedItem;
        }

        LcmDeviceVm SelectedItem
        {
            get { return DataContext as LcmDeviceVm; }
        }

        /// <summary>
        /// Setting DialogResult to true also closes the modal window.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        internal void DeleteMode()
        {
            Title = Translation.GetString("titleDeleteItem");
            lblDescription.Foreground = Brushes.Red;
            lblDescription.Text = Translation.GetString("lblDescriptionDelete");
        }

        /// <summary>
        /// The text uses the item's name as the first format argument and today's short date as the
        /// second.
        /// </summary>
        internal void ResetMode()
        {
            Title = Translation.GetString("titleResetItem");
            if (SelectedItem != null)
            {
                lblDescription.Text = 
                    String.Format(Translation.GetString("lblDescriptionReset"), SelectedItem.Name, DateTime.Now.ToShortDateString());
            }
        }

        /// <summary>
        /// With Cancel hidden, OK becomes the cancel button, so Esc also closes the window.
        /// </summary>
        internal void ViewMode()
        {
            Title = Translation.GetString("titleInformation");
            btnCancel.Visibility = Visibility.Collapsed;
            btnOk.IsCancel = true;
        }
    }
}
