using System;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary
{
    public class IntDataGridViewCellEditingControl : DataGridViewTextBoxEditingControl
    {
        /// <summary>
        /// Swallows every key press other than digits and Backspace, so signs and decimal points cannot be typed.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            if (Char.IsDigit(e.KeyChar) || e.KeyChar == '\b')
                return;

            e.Handled = true;
        }
    }
}
