using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Action;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.UI
{
    /// <summary>
    /// Edits the value a <see cref="ChangePropertyAction"/> sets, as text converted with the
    /// property type's converter.
    /// </summary>
    public class ChangePropertyActionControl : UserControl
    {
        private readonly TextBox _textBox = new TextBox();
        private ChangePropertyAction _action;

        public ChangePropertyActionControl()
        {
            _textBox.Dock = DockStyle.Fill;
            _textBox.Validated += TextBox_Validated;
            Controls.Add(_textBox);
            Height = _textBox.Height;
        }

        public void Databind(ChangePropertyAction action)
        {
            _action = action;
            TypeConverter converter = GetConverter();
            _textBox.Text = action.ActionValue == null || converter == null ? string.Empty : converter.ConvertToString(action.ActionValue);
        }

        private TypeConverter GetConverter()
        {
            if (_action == null || _action.PropertyInfo == null)
            {
                return null;
            }
            return TypeDescriptor.GetConverter(_action.PropertyInfo.PropertyType);
        }

        private void TextBox_Validated(object sender, EventArgs e)
        {
            TypeConverter converter = GetConverter();
            if (converter == null)
            {
                return;
            }
            try
            {
                _action.ActionValue = converter.ConvertFromString(_textBox.Text);
            }
            catch (Exception ex)
            {
                Logger.Internal.LogExceptionAsDebug(ex);
            }
        }
    }

    /// <summary>
    /// Picks the image a <see cref="ChangePictureAction"/> shows.
    /// </summary>
    public class ChangePictureActionControl : UserControl
    {
        private readonly Button _button = new Button();
        private ChangePictureAction _action;

        public ChangePictureActionControl()
        {
            _button.Dock = DockStyle.Fill;
            _button.Text = "...";
            _button.Click += Button_Click;
            Controls.Add(_button);
            Height = _button.Height;
        }

        public void Databind(ChangePictureAction action)
        {
            _action = action;
        }

        private void Button_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Filter = "Images|*.png;*.bmp;*.jpg;*.gif|All files|*.*";
                if (dialog.ShowDialog(this) == DialogResult.OK && _action != null)
                {
                    _action.Image = Image.FromFile(dialog.FileName);
                }
            }
        }
    }
}
