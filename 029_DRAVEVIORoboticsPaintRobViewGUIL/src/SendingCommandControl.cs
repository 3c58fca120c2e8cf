using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary
{
    /// <summary>
    /// Cover shown over a control while a command is being sent: its Text ("Sending....") centred
    /// on a plain background. The owner shows and hides it.
    /// </summary>
    public class SendingCommandControl : Control
    {
        public SendingCommandControl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            BackColor = SystemColors.Control;
            Font = new Font(SystemFonts.DefaultFont.FontFamily, 12f, FontStyle.Bold);
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }
    }
}
