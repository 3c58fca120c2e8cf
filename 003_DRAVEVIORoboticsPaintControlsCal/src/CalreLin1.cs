using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.Controls.CalreLin
{
    /// <summary>
    /// A lamp push-button: pressing it raises ButtonPressed, releasing it ButtonReleased; LampOn
    /// lights the lamp in the chosen colour. Colours with a bitmap in the resources are drawn from
    /// it (socket, then the button in its lamp and press state); the others are drawn as a disc.
    /// </summary>
    [DefaultEvent("ButtonPressed")]
    public class CalreLin1 : UserControl
    {
        public enum ButtonColor
        {
            White,
            Green,
            Red,
            Yellow,
            Black,
            GreenLight,
            Gray,
            OrangeLight,
            BlueDark
        }

        private ButtonColor _color = ButtonColor.White;
        private bool _lampOn;
        private bool _pressed;
        private string _toolTipText = "";
        private readonly ToolTip _toolTip = new ToolTip();

        public event EventHandler ButtonPressed;
        public event EventHandler ButtonReleased;

        public CalreLin1()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
                | ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint, true);
            Size = new Size(105, 105);
        }

        [Category("Appearance")]
        public ButtonColor Color
        {
            get { return _color; }
            set { _color = value; Invalidate(); }
        }

        [Category("Appearance")]
        public bool LampOn
        {
            get { return _lampOn; }
            set { _lampOn = value; Invalidate(); }
        }

        [Category("Appearance")]
        public string ToolTip
        {
            get { return _toolTipText; }
            set
            {
                _toolTipText = value ?? "";
                _toolTip.SetToolTip(this, _toolTipText);
            }
        }

        [Browsable(false)]
        public bool Pressed
        {
            get { return _pressed; }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left || _pressed)
                return;
            _pressed = true;
            Invalidate();
            ButtonPressed?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Left || !_pressed)
                return;
            _pressed = false;
            Invalidate();
            ButtonReleased?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The bitmap name of a colour, or null where the resources hold none.
        /// </summary>
        private string BitmapName()
        {
            switch (_color)
            {
                case ButtonColor.Black:
                    return "DRAVEVIO_Button1_Black_" + (_pressed ? "Down" : "Up");
                case ButtonColor.White:
                case ButtonColor.Green:
                case ButtonColor.Red:
                case ButtonColor.Yellow:
                    return "DRAVEVIO_Button1_" + _color + (_lampOn ? "_On_" : "_Off_") + (_pressed ? "Down" : "Up");
                default:
                    return null;
            }
        }

        private System.Drawing.Color DiscColor()
        {
            switch (_color)
            {
                case ButtonColor.GreenLight: return _lampOn ? System.Drawing.Color.Lime : System.Drawing.Color.DarkGreen;
                case ButtonColor.Gray: return _lampOn ? System.Drawing.Color.Gainsboro : System.Drawing.Color.Gray;
                case ButtonColor.OrangeLight: return _lampOn ? System.Drawing.Color.Orange : System.Drawing.Color.SaddleBrown;
                case ButtonColor.BlueDark: return _lampOn ? System.Drawing.Color.DodgerBlue : System.Drawing.Color.DarkBlue;
                case ButtonColor.Black: return System.Drawing.Color.Black;
                case ButtonColor.Green: return _lampOn ? System.Drawing.Color.Lime : System.Drawing.Color.Green;
                case ButtonColor.Red: return _lampOn ? System.Drawing.Color.Red : System.Drawing.Color.DarkRed;
                case ButtonColor.Yellow: return _lampOn ? System.Drawing.Color.Yellow : System.Drawing.Color.Olive;
                default: return _lampOn ? System.Drawing.Color.White : System.Drawing.Color.LightGray;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle bounds = ClientRectangle;
            string name = BitmapName();
            Image socket = Properties.Resources.DRAVEVIO_Button1_Socket;
            Image button = name == null ? null : Properties.Resources.ResourceManager.GetObject(name, Properties.Resources.Culture) as Image;
            if (socket != null)
                e.Graphics.DrawImage(socket, bounds);
            if (button != null)
            {
                e.Graphics.DrawImage(button, bounds);
                return;
            }

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            int inset = _pressed ? 6 : 4;
            Rectangle disc = Rectangle.Inflate(bounds, -inset, -inset);
            using (var brush = new SolidBrush(DiscColor()))
                e.Graphics.FillEllipse(brush, disc);
            e.Graphics.DrawEllipse(Pens.DimGray, disc);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _toolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}
