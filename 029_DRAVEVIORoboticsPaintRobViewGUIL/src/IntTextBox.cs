/*
 * Text box that lets only digits and Backspace through key presses and reads its text back as an
 * int.
 */
using System;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary
{
    public class IntTextBox : TextBox
    {
        public int IntValue
        {
            get
            {
                // int.Parse throws on empty text such as "" and on values above int.MaxValue such
                // as "99999999999".
                return int.Parse(this.Text);
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (Char.IsDigit(e.KeyChar) || e.KeyChar == '\b')
                return;
            
            e.Handled = true;

        }
    }
}
