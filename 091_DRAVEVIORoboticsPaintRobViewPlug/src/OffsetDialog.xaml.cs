/*
 * Modal dialog that collects an X, Y and Z offset as floats. Each text change re-parses its box,
 * caches the parsed value and shows or hides that axis's error image. OK is enabled only while at
 * least one cached value is non-zero. Clicking OK re-validates the boxes and sets DialogResult to
 * true only if they parse.
 */
using System.Windows;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using System.Windows.Controls;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    /// <summary>
    /// Interaction logic for OffsetDialog.xaml
    /// </summary>
    public partial class OffsetDialog : Window
    {
        /// <summary>
        /// Last successfully parsed value per axis; an empty box stores 0, and invalid text leaves
        /// the previous value in place.
        /// </summary>
        private float _offsetValueX;
        private float _offsetValueY;
        private float _offsetValueZ;

        public OffsetDialog()
        {
            InitializeComponent();
        }
  
        /// <summary>
        /// Applies localized captions through Translation keys; the three unit labels share one
        /// key, as do the three error tooltips.
        /// </summary>
        public void Translate()
        {
            BindableBase.BeginInvoke(() =>
            {
                this.Title = Translation.GetString("wOffsetCaption");
                this.gbTranslation.Header = Translation.GetString("gbTranslation");
                this.lblX.Content = Translation.GetString("lblX");
                this.lblY.Content = Translation.GetString("lblY");
                this.lblZ.Content = Translation.GetString("lblZ");
                this.lblUnitX.Content = Translation.GetString("lblUnit");
                this.lblUnitY.Content = Translation.GetString("lblUnit");
                this.lblUnitZ.Content = Translation.GetString("lblUnit");
                this.imageErrorX.ToolTip = Translation.GetString("imageError");
                this.imageErrorY.ToolTip = Translation.GetString("imageError");
                this.imageErrorZ.ToolTip = Translation.GetString("imageError");
                this.btnOK.Content = Translation.GetString("btnOK");
                this.btnCancel.Content = Translation.GetString("btnCancel");
            });
        }

        public float OffsetValueX
        {
            get
            {
                return _offsetValueX;
            }
        }

        public float OffsetValueY
        {
            get
            {
                return _offsetValueY;
            }

        }

        public float OffsetValueZ
        {
            get
            {
                return _offsetValueZ;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The && chain stops at the first failing axis, so the later axes are not re-checked
            // on that click; with any failure the dialog stays open.
            if (CheckValueX() && CheckValueY() && CheckValueZ())
            {
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// Enablement uses the cached values, so text that fails to parse still counts with its
        /// last valid number. Example: X "2" then "2x" keeps X at 2 and OK enabled, but the click
        /// is then refused.
        /// </summary>
        private void SetEnableOKButton()
        {
            if (OffsetValueX != 0 || OffsetValueY != 0 || OffsetValueZ != 0)
            {
                this.btnOK.IsEnabled = true;
            }
            else
            {
                this.btnOK.IsEnabled = false;
            }
        }

        /// <summary>
        /// Validation runs first so SetEnableOKButton sees the value just parsed.
        /// </summary>
        private void tbX_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckValueX();
            SetEnableOKButton();
        }

        private void tbY_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckValueY();
            SetEnableOKButton();
        }

        private void tbZ_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckValueZ();
            SetEnableOKButton();
        }

        /// <summary>
        /// Returns true for a parsable or blank box. Example: "1.5" stores 1.5, "" stores 0, "abc"
        /// shows the error image and stores nothing.
        /// </summary>
        private bool CheckValueX()
        {
            float value = 0;
            bool result = true;
            if (IsNumberOrEmpty(this.tbX, out value))
            {
                this._offsetValueX = value;
                this.imageErrorX.Visibility = Visibility.Hidden;
            }
            else
            {
                result = false;
                this.imageErrorX.Visibility = Visibility.Visible;
            }
            return result;
        }

        private bool CheckValueY()
        {
            float value = 0;
            bool result = true;
            if (IsNumberOrEmpty(this.tbY, out value))
            {
                this._offsetValueY = value;
                this.imageErrorY.Visibility = Visibility.Hidden;
            }
            else
            {
                result = false;
                this.imageErrorY.Visibility = Visibility.Visible;
            }
            return result;
        }

        private bool CheckValueZ()
        {
            float value = 0;
            bool result = true;
            if (IsNumberOrEmpty(this.tbZ, out value))
            {
                this._offsetValueZ = value;
                this.imageErrorZ.Visibility = Visibility.Hidden;
            }
            else
            {
                result = false;
                this.imageErrorZ.Visibility = Visibility.Visible;
            }
            return result;
        }

        /// <summary>
        /// Blank or whitespace text counts as valid and yields 0; otherwise float.TryParse decides,
        /// using the current culture's number format.
        /// </summary>
        private bool IsNumberOrEmpty(TextBox textbox, out float result)
        {
            result = 0;
            if (string.IsNullOrWhiteSpace(textbox.Text) || float.TryParse(textbox.Text, out result))
            {
                return true;
            }
            return false;
        }
    }
}
