/*
 * Shows a dialog for editing bead data records, each a BeadDataRecordItemViewModel shown as an
 * item of ItemControl, and checks each edit as it is typed. TextChanged finds the record behind
 * the text box through its DataContext and sets that record's ErrorImage from the text and the
 * record's Type. It then rescans every record, so OK is enabled only while no shown record is
 * flagged. Records built as not changable stay Collapsed and are left out of that scan.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    /// <summary>
    /// Interaction logic for BeadDataEditorDialog.xaml
    /// </summary>
    public partial class BeadDataEditorDialog : Window
    {
        public BeadDataEditorDialog(string header)
        {
            this.InitializeComponent();
            tbBeadDataEditorHeader.Text = header;
        }

        public void Translate()
        {
            BindableBase.BeginInvoke(() =>
            {
                this.Title = Translation.GetString("BeadDataEditorCaption", "Beaddata Editor");
                this.btnOK.Content = Translation.GetString("btnOK", "OK");
                this.btnCancel.Content = Translation.GetString("btnCancel", "Cancel");
            });
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox senderTextBox = sender as TextBox;
            BeadDataRecordItemViewModel info = senderTextBox.DataContext as BeadDataRecordItemViewModel;

            // Only the types "num" and "string" are checked; a record of any other type keeps
            // whatever ErrorImage it had, which is Hidden from its constructor.
            if (info.Type.Equals("num"))
            {
                float output;
                // float.TryParse uses the current culture, so whether 1.5 or 1,5 is accepted
                // depends on the decimal separator; abc or an empty box shows the error image.
                if (!senderTextBox.Text.Equals(string.Empty) && float.TryParse(senderTextBox.Text, out output))
                {
                    info.ErrorImage = System.Windows.Visibility.Hidden;
                }
                else
                {
                    info.ErrorImage = System.Windows.Visibility.Visible;
                }
            }
            else if (info.Type.Equals("string"))
            {
                // Text is valid when it is not empty and has no double quote or backslash, so seam
                // A passes while a"b or a\b fails.
                if (!senderTextBox.Text.Equals(string.Empty) && senderTextBox.Text.IndexOfAny(new char[] { '"', '\\' }) == -1)
                {
                    info.ErrorImage = System.Windows.Visibility.Hidden;
                }
                else
                {
                    info.ErrorImage = System.Windows.Visibility.Visible;
                }
            }

            // The whole list is rescanned on each keystroke because the edited record alone cannot
            // tell whether another visible record is still invalid; ItemsSource is expected to be
            // a List of these view models.
            List<BeadDataRecordItemViewModel> notOk = ((ItemControl.ItemsSource as List<BeadDataRecordItemViewModel>).Where(
                x => x.Visibility == System.Windows.Visibility.Visible && x.ErrorImage == System.Windows.Visibility.Visible)).ToList();

            this.btnOK.IsEnabled = !notOk.Any();
        }
    }

    /// <summary>
    /// Backs one editable row: ErrorImage raises PropertyChanged so the row's error marker updates,
    /// while the other properties are plain and do not notify.
    /// </summary>
    public class BeadDataRecordItemViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public BeadDataRecordItemViewModel(string displayName, string value, string type, bool changable)
        {
            DisplayName = displayName;
            Value = value;
            Type = type;
            // A record that may not be changed keeps the Collapsed default and so never blocks the
            // OK button.
            if (changable)
            {
                Visibility = System.Windows.Visibility.Visible;
            }
            // The backing field is set directly, so no PropertyChanged is raised during
            // construction.
            _errorImage = System.Windows.Visibility.Hidden;
            ErrorMessage = Translation.GetString("BeadDataErrorMessage", "Invalid value!");
        }

        public string DisplayName { get; set; }

        public string Value { get; set; }

        public string Type { get; set; }

        public System.Windows.Visibility Visibility { get; set; } = System.Windows.Visibility.Collapsed;

        private System.Windows.Visibility _errorImage;

        public System.Windows.Visibility ErrorImage
        {
            get
            {
                return _errorImage;
            }
            set
            {
                _errorImage = value;
                OnPropertyChanged("ErrorImage");
            }
        }

        public string ErrorMessage { get; set; }
    }
}
