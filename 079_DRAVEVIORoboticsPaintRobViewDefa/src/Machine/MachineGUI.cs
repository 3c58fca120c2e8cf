/*
 * Binds one tile to one IMachine. The constructor subscribes to the machine's connection and
 * content changes, and Dispose removes those handlers. On those events, and on Load, the tile
 * reloads the machine image and repaints. Image work is posted with BeginInvoke and is skipped
 * until the window handle exists. The parent GridPanel can set or clear the selection flag through
 * SetSelected and Deselect without raising MachineSelectedChange.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
namespace DRAVEVIO.Robotics.Paint.RobView.DefaultSelectors.Machine
{
	/// <summary>
	/// One machine tile: an image, a name label, a tooltip and a gradient background while
	/// selected. Clicking toggles the selection, and pressing and moving the mouse starts a drag
	/// when the parent grid allows relocation.
	/// </summary>
	public class MachineGUI : UserControl, ICustomTranslation
	{
        ToolTip m_toolTip = new ToolTip();

        IMachine m_machine;
        /// <summary>
        /// Assigned only inside the delegate LoadImage posts; it is null before then.
        /// SetBackgroundImage copies it into the picture box.
        /// </summary>
        private Image m_bitmapUnselected;
        private Brush m_backgroundBrush;

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// When false, clicks still toggle the selection, but the gradient background is not drawn.
        /// </summary>
        bool m_DrawSelected = true;

        /// <summary>
        /// Rectangle.Empty means no drag is pending for the current press.
        /// </summary>
        private Rectangle m_dragBox = Rectangle.Empty;

        internal event MachineSelectedChangeDelegate MachineSelectedChange;

        public MachineGUI(IMachine machine)
        {
            m_machine = machine;
            InitializeComponent();
            BackColor = Color.Transparent;
            
            pictureBox1.BackgroundImage = m_bitmapUnselected;

            // These subscriptions are paired with the removals in Dispose; until then, the
            // machine's events keep this tile reachable.
            m_machine.ConnectionChanged += new ConnectionChangedDelegate(machine_ConnectionChanged);
            m_machine.ContentChanged += new ContentChangedDelegate(machine_ContentChanged);

            label1.Text = machine.Name;
            // The tooltip text is built once here, so later changes to the controller or IPS are
            // not shown.
            toolTip1.SetToolTip(this, ToolTip);
            toolTip1.SetToolTip(label1, ToolTip);
            toolTip1.SetToolTip(pictureBox1, ToolTip);
        }

        /// <summary>
        /// Base disposal runs first. The machine handlers are removed whether or not disposing is
        /// true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (toolTip1 != null)
            {
                toolTip1.Dispose();
                toolTip1 = null;
            }


            if (m_backgroundBrush != null)
                m_backgroundBrush.Dispose();

            m_machine.ConnectionChanged -= machine_ConnectionChanged;
            m_machine.ContentChanged -= machine_ContentChanged;
        }

        public bool DrawSelected
        {
            get
            {
                return m_DrawSelected;
            }
            set
            {
                m_DrawSelected = value;
            }
        }

        /// <summary>
        /// The gradient is built from the ClientRectangle on first use and then cached, so it keeps
        /// that first size.
        /// </summary>
        private Brush BackgroundBrush
        {
            get
            {
                if (m_backgroundBrush == null)
                    m_backgroundBrush = new LinearGradientBrush(ClientRectangle, Color.WhiteSmoke, Color.FromArgb(191, 69, 0), LinearGradientMode.ForwardDiagonal);
                return m_backgroundBrush;
            }
        }

        public IMachine Machine
        {
            get
            {
                return m_machine;
            }

        }

        bool selected;
        public bool Selected
        {
            get
            {
                return selected;
            }
        }

        /// <summary>
        /// For example, a machine with a controller and no IPS gives its name, a colon and newline,
        /// then "Controller: " with the controller name and a trailing newline.
        /// </summary>
        public string ToolTip
        {
            get
            {
                StringBuilder s = new StringBuilder();
                s.Append(Machine.Name);
                s.Append(":\n");
                if (Machine.Controller != null)
                {

                    s.Append("Controller: ");
                    s.Append(Machine.Controller.Name);
                    s.Append("\n");
                }
                if (Machine.IPS != null)
                {
                    s.Append("IPS: ");
                    s.Append(Machine.IPS.Name);
                }
                return s.ToString();
            }
        }
        private void machine_ContentChanged(IMachine sender)
        {
            LoadImage();
            SetBackgroundImage();
        }

        private void machine_ConnectionChanged(IMachine sender, object content, bool connected)
        {
            LoadImage();            
            SetBackgroundImage();
        }

        private void machine_IPSReadyStateChanged(IMachine sender, IIPS ips, bool ready)
        {
            LoadImage();
            SetBackgroundImage();
        }

        /// <summary>
        /// Returns without effect before the handle exists, which is why Load calls it again.
        /// Exceptions raised while posting are logged, but this catch does not cover the posted
        /// delegate.
        /// </summary>
        private void LoadImage()
        {
            try
            {
                if (!IsHandleCreated)
                    return;

                // LoadImage and SetBackgroundImage both post to the same control, and posted
                // delegates run in order, so the new image is set before the picture box reads it.
                BeginInvoke((MethodInvoker)delegate
                {
                    if (m_machine != null)
                        m_bitmapUnselected = m_machine.Image;
                    else
                        m_bitmapUnselected = new Bitmap(GetType().Assembly.GetManifestResourceStream("DRAVEVIO.Robotics.Paint.RobView.DefaultSelectors.Resources.gearOff.png"));

                });
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }

        private void FireSelectedChangedEvent()
        {
            if (MachineSelectedChange != null)
                MachineSelectedChange(this, m_machine);
        }

        private void SetBackgroundImage()
        {
            // Skipped before the handle exists or after disposal, when posting a message would
            // fail.
            if (IsHandleCreated && !IsDisposed)
            {
                BeginInvoke((MethodInvoker)delegate
                {
                    pictureBox1.BackgroundImage = m_bitmapUnselected;
                    Invalidate();
                });
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Selected tiles on selectable panels get the diagonal gradient; all others keep the
            // default background.
            if (selected && m_DrawSelected)
                e.Graphics.FillRectangle(BackgroundBrush, ClientRectangle);
            else
                base.OnPaintBackground(e);
        }

        #region Control Event Handling

        /// <summary>
        /// Unlike a click, this raises no selection event.
        /// </summary>
        internal void Deselect()
        {
            selected = false;
            SetBackgroundImage();
        }

        internal void SetSelected()
        {
            selected = true;
            SetBackgroundImage();
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pictureBox1.Location = new System.Drawing.Point(15, 14);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(100, 86);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.MachineGUI_Click);
            this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MachineGUI_MouseDown);
            this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MachineGUI_MouseMove);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoEllipsis = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Location = new System.Drawing.Point(0, 103);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(125, 25);
            this.label1.TabIndex = 1;
            this.label1.Text = "Name";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label1.Click += new System.EventHandler(this.MachineGUI_Click);
            this.label1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MachineGUI_MouseDown);
            this.label1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MachineGUI_MouseMove);
            // 
            // MachineGUI
            // 
            this.AllowDrop = true;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox1);
            this.DoubleBuffered = true;
            this.Name = "MachineGUI";
            this.Size = new System.Drawing.Size(128, 128);
            this.Load += new System.EventHandler(this.MachineGUI_Load);
            this.Click += new System.EventHandler(this.MachineGUI_Click);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MachineGUI_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MachineGUI_MouseMove);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Prepares a drag on any mouse button, even when the parent grid is not selectable.
        /// The drag starts once the mouse moves beyond the system drag size.
        /// </summary>
        private void MachineGUI_MouseDown(object sender, MouseEventArgs e)
        {
            GridPanel parent = Parent as GridPanel;
            // Cleared on every press, so a press outside a relocatable GridPanel cannot reuse an
            // old drag box.
            m_dragBox = Rectangle.Empty;
            if(parent != null)
            {
                if (parent.AllowRelocate)
                    m_dragBox = new Rectangle(new Point(MousePosition.X - SystemInformation.DragSize.Width / 2, MousePosition.Y - SystemInformation.DragSize.Height / 2), SystemInformation.DragSize);
            }
        }

        private void MachineGUI_MouseMove(object sender, MouseEventArgs e)
        {
            // MousePosition is in screen coordinates, like the box; clearing the box first means
            // one press starts at most one drag.
            if (e.Button != MouseButtons.None && m_dragBox != Rectangle.Empty && !m_dragBox.Contains(MousePosition))
            {
                m_dragBox = Rectangle.Empty;
                DoDragDrop(this, DragDropEffects.Move);
            }
        }

        private void MachineGUI_Load(object sender, EventArgs e)
        {
            LoadImage();
            SetBackgroundImage();
        }

        private void MachineGUI_Click(object sender, EventArgs e)
        {
            // The flag is toggled before the event fires, so listeners see the new state;
            // GridPanel forwards the event only when it was selectable as the tile was added.
            selected = !selected;
            SetBackgroundImage();
            FireSelectedChangedEvent(); 
        }

        #endregion Control Event Handling

        /// <summary>
        /// Left empty: the label keeps the machine name whatever the language.
        /// </summary>
        public void OnTranslation(string language)
        {
        }
    }
}
