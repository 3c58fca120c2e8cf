/*
 * Asks for a spray distance offset and exposes it as OffsetValue. Each text change parses the box
 * and shows or hides the error image. OK is enabled only for a parsed value other than zero.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    /// <summary>
    /// Interaction logic for SprayDistanceDialog.xaml
    /// </summary>
    public partial class SprayDistanceDialog : Window
    {
        public SprayDistanceDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets the value created in the Dialog.
        /// </summary>
        /// <value>The value.</value>	
        public float OffsetValue { get; private set; }

        public void Translate()
        {
            BindableBase.BeginInvoke(() =>
            {
                this.Title = Translation.GetString("ModifySprayDistanceCaption", "Modify Spray Distance");
                this.lblOffsetValue.Content = Translation.GetString("lblOffsetValue", "Offset value:");
                this.imageError.ToolTip = Translation.GetString("imageError", "Invalid value!");
                this.btnOK.Content = Translation.GetString("btnOK", "OK");
                this.btnCancel.Content = Translation.GetString("btnCancel", "Cancel");
            });
        }

        /// <summary>
        /// OK does not parse again; it relies on the button being enabled only after
        /// SetEnableOKButton accepted the current text.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }


        /// <summary>
        /// OffsetValue changes only when parsing succeeds, so after invalid text it keeps the last
        /// valid number while OK is disabled; float.TryParse uses the current culture's decimal
        /// separator.
        /// </summary>
        private bool CheckValue()
        {
            bool returnValue = true;
            string theString = tbOffset.Text;
            float theOutputValue = 0;
            if (!theString.Equals(String.Empty) && float.TryParse(theString, out theOutputValue))
            {
                this.OffsetValue = theOutputValue;
                imageError.Visibility = Visibility.Hidden;
            }
            else
            {
                returnValue = false;
                imageError.Visibility = Visibility.Visible;
            }
            return returnValue;
        }

        private void SetEnableOKButton()
        {
            if (CheckValue())
            {
                // Zero is rejected as an offset: 2.5 or -1 enable OK, while 0 or 0.0 parse but
                // leave it disabled.
                if (this.OffsetValue != 0.0f)
                {
                    this.btnOK.IsEnabled = true;
                }
                else
                {
                    this.btnOK.IsEnabled = false;
                }
            }
            else
            {
                this.btnOK.IsEnabled = false;
            }
        }

        private void TbOffset_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetEnableOKButton();
        }
    }
}
