/*
 * Lets the user pick an old and a new work object from the same list and returns both as strings
 * after OK. Both list boxes share one list instance and start on its first entry, so with a
 * non-empty list OK has a pair to return.
 */
using System.Collections.Generic;
using System.Windows;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    public partial class ExchangeWorkObjectDialog : Window
    {
        /// <summary>
        /// Both stay null until OK is clicked, so callers should read OldWorkObject and
        /// NewWorkObject only after the dialog returned true.
        /// </summary>
        private string _oldWorkObject;
        private string _newWorkObject;

        public ExchangeWorkObjectDialog(List<string> workObjectList)
        {
            this.InitializeComponent();

            this.lbOldWorkObject.ItemsSource = workObjectList;
            this.lbNewWorkObject.ItemsSource = workObjectList;

            this.lbOldWorkObject.SelectedIndex = 0;
            this.lbNewWorkObject.SelectedIndex = 0;
        }

        public void Translate()
        {
            BindableBase.BeginInvoke(() =>
            {
                this.Title = Translation.GetString("wExchangeWorkObjectCaption");
                this.lblOldWorkObject.Content = Translation.GetString("lblOldWorkObject");
                this.lblNewWorkObject.Content = Translation.GetString("lblNewWorkObject");
                this.btnOK.Content = Translation.GetString("btnOK");
                this.btnCancel.Content = Translation.GetString("btnCancel");
            });
        }

        public string OldWorkObject
        {
            get { return _oldWorkObject; }
        }

        public string NewWorkObject
        {
            get { return _newWorkObject; }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // SelectedItem is null when the list is empty; the dialog then closes as cancelled.
            _oldWorkObject = this.lbOldWorkObject.SelectedItem?.ToString();
            _newWorkObject = this.lbNewWorkObject.SelectedItem?.ToString();
            // Setting DialogResult closes the dialog, and false here reaches the caller of
            // ShowDialog the same way as a cancel.
            this.DialogResult = _oldWorkObject != null && _newWorkObject != null;
        }
    }
}
