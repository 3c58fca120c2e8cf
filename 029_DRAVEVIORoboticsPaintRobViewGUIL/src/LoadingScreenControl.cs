using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary
{
    /// <summary>
    /// This class is an extension of the loading screen WPF control, so the user can also use this control
    /// inside of a plugin that is made up of WindowForms.
    /// </summary>
    public class LoadingScreenControl : Panel
    {
        /// <summary>
        /// Stays false during InitializeComponent so ResizeControl ignores layout events raised
        /// before the child controls are set up.
        /// </summary>
        private bool constructFinished = false;
        private Brush m_PluginBackGroundBrush;
        private Rectangle m_LastClientRect;

        #region Form designer controls
        private IContainer components;
        private Label lblText;
        private PictureBox picLoading;
        private Timer timer;

        #endregion
        
        public LoadingScreenControl()
        {
            InitializeComponent();

            constructFinished = true;

            // Positions the children once, since resize events during construction were skipped.
            ResizeControl();

            // Reading Handle forces the window handle to exist now, so BeginInvoke and
            // InvokeRequired work before the control is shown.
            IntPtr onlyToCreateControl = this.Handle;
        }

        /// <summary>
        /// Changes the location of picLoading and the text when we resize
        /// </summary>
        /// <param name="eventargs"></param>
        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);

            ResizeControl();
        }

        /// <summary>
        /// Changes the location of picLoading and the text when we resize
        /// </summary>
        private void ResizeControl()
        {
            if (!constructFinished) return;

            // The picture sits centred with its bottom edge 8 px above the middle; with Height 200
            // and picture height 50, Top is 100 - 50 - 8 = 42.
            picLoading.Left = (this.Width / 2) - (picLoading.Width / 2);
            picLoading.Top = (this.Height / 2) - picLoading.Height - 8;

            CenterText();
        }

        private void CenterText()
        {
            // lblText is AutoSize, so its width follows the text and the Text setter must recentre
            // it.
            lblText.Left = (this.Width / 2 - lblText.Width / 2);
            lblText.Top = (this.Height / 2);
        }

        #region Public members
		/// <summary>
		/// gets/sets the text
		/// </summary>
		public override string Text
        {
            get
            {
                return lblText.Text;
            }

            set
            {
                lblText.Text = value;
                CenterText();
            }
        }
		#endregion
        /// <summary>
        /// Paints the interchange gradient brush across the background
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The gradient brush is only built for a non-empty client area and is cached until the
            // area changes.
            if ((this.ClientRectangle.Width != 0) && (this.ClientRectangle.Height != 0))
            {
                //Form follows windows color scheme
                if (!this.ClientRectangle.Equals(m_LastClientRect))
                {
                    if (m_PluginBackGroundBrush != null)
                    {
                        // The previous brush holds GDI+ resources and is released before a new one
                        // replaces it.
                        m_PluginBackGroundBrush.Dispose();
                        m_PluginBackGroundBrush = null;
                    }

                    m_PluginBackGroundBrush = new LinearGradientBrush(this.ClientRectangle, SystemColors.ControlLight, SystemColors.ControlLightLight, LinearGradientMode.ForwardDiagonal);
                    m_LastClientRect = this.ClientRectangle; //save to cache
                }
            }

            e.Graphics.FillRectangle(m_PluginBackGroundBrush, e.ClipRectangle);
        }

        /// <summary>
        /// clean up
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // components owns the timer, so disposing it also disposes the timer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Initialize
        /// <summary>
        /// This method is called from the constructor to Initialize the component
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblText = new System.Windows.Forms.Label();
            this.picLoading = new System.Windows.Forms.PictureBox();
            this.timer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.picLoading)).BeginInit();
            this.SuspendLayout();
            // 
            // lblText
            // 
            this.lblText.AutoSize = true;
            this.lblText.Font = new System.Drawing.Font("MS Mincho", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblText.Location = new System.Drawing.Point(0, 0);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(130, 19);
            this.lblText.TabIndex = 0;
            this.lblText.Text = "Loading....";
            this.lblText.BackColor = System.Drawing.Color.Transparent;
            // 
            // picLoading
            // 
            this.picLoading.Image = global::DRAVEVIO.Robotics.Paint.RobView.GUILibrary.Properties.Resources.loading;
            this.picLoading.Location = new System.Drawing.Point(0, 0);
            this.picLoading.Name = "picLoading";
            this.picLoading.Size = new System.Drawing.Size(100, 50);
            this.picLoading.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picLoading.TabIndex = 0;
            this.picLoading.TabStop = false;
            this.picLoading.BackColor = System.Drawing.Color.Transparent;
            // 
            // Controls
            // 
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.picLoading);
            ((System.ComponentModel.ISupportInitialize)(this.picLoading)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
