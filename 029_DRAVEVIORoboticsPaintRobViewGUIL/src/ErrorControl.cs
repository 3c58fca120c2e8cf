using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.Properties;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary
{
	/// <summary>
	/// A control tho display an error message. Can be used within XAML as WindowsFormsHost
	/// </summary>
	public class ErrorControl : Panel
	{
		private System.Drawing.Brush m_PluginBackGroundBrush;

		private Rectangle m_LastClientRect;

        private Label m_label;
        private PictureBox m_errorBox;

        /// <summary>
        /// Creates a new ErrorControl with an empty error message
        /// </summary>
        public ErrorControl()
            :this("")
        {

        }
        
        /// <summary>
        /// Creates a new ErrorControl
        /// </summary>
        /// <param name="errorText">Error message</param>
        public ErrorControl(string errorText)
        {
            this.InitializeComponent();

            this.Text = errorText;
        }  
        
        /// <summary>
        /// Gets or sets the message text
        /// </summary>
        public string Text
        {
            get 
            {
                return this.m_label.Text;
            }
            set 
            {
                this.m_label.Text = value;
            }
        }

        /// <summary>
        /// see base class
        /// </summary>
        /// <param name="eventargs"></param>
        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);

            this.m_errorBox.Left = this.Width / 2 - this.m_errorBox.Width/2;
            // The icon sits just above the centre line and the label starts on it; at 300x200, the
            // 48 px icon lands at left 126, top 52, and the label top at 100.
            this.m_errorBox.Top = this.Height / 2 - this.m_errorBox.Height;
            
            this.m_label.Left = this.Width / 2 - this.m_label.Width/2;
            this.m_label.Top = this.Height / 2;
        }

        /// <summary>
        /// see base class
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // A gradient cannot be built over a zero-width or zero-height rectangle, so none is
            // built at that size.
            if (this.ClientRectangle.Width != 0 && this.ClientRectangle.Height != 0)
            {
                // The gradient is fixed to the rectangle it was built with, so it is rebuilt only
                // when the client area changes and otherwise reused.
                if (!this.ClientRectangle.Equals(this.m_LastClientRect))
                {
                    if (this.m_PluginBackGroundBrush != null)
                    {
                        // Releases the old brush's GDI+ resources before it is replaced.
                        this.m_PluginBackGroundBrush.Dispose();
                        this.m_PluginBackGroundBrush = null;
                    }
                    this.m_PluginBackGroundBrush =
                        new LinearGradientBrush(this.ClientRectangle, System.Drawing.SystemColors.ControlLight,
                                                SystemColors.ControlLightLight, LinearGradientMode.ForwardDiagonal);
                    this.m_LastClientRect = this.ClientRectangle;
                }
            }

            // Only the clip area is filled, but the brush spans the whole client area, so partial
            // repaints join up.
            e.Graphics.FillRectangle(this.m_PluginBackGroundBrush, e.ClipRectangle);
        }

        /// <summary>
        /// see base class
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the control elements
        /// </summary>
        private void InitializeComponent()
        {
            this.m_label = new System.Windows.Forms.Label();
            this.m_errorBox = new System.Windows.Forms.PictureBox();

            // m_label
            this.m_label.AutoSize = true;
            this.m_label.BackColor = System.Drawing.Color.Transparent;
            
            this.m_errorBox.Image = Resources.error_48;
            this.m_errorBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.m_errorBox.Size = new Size(48, 48);
            this.m_errorBox.BackColor = Color.Transparent;

            this.Controls.Add(this.m_label);
            this.Controls.Add(this.m_errorBox);
        }
	}
}
