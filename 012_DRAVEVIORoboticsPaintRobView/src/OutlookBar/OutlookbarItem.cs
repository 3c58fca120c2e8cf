/*
 * Owner-painted entry for one plugin application inside an Outlookbar group. A click toggles
 * selection and reports a new selection to the bar, while hovering reports the item through
 * NotifyHoverItem. UseGroupStyle switches between a large layout (80x50, 12 pt) and a compact one
 * (80x40, 10 pt, plugin or embedded icons), and the constructor applies the compact one. Hidden
 * only marks the item, and ItemSelector skips marked items when listing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.OutlookBar
{
    public class OutlookbarItem : Control
    {
        private Brush m_NormalBrush;
        private Brush m_HoverBrush;
        private Brush m_SelectedBrush;
        private Image m_OpenImage;
        private Image m_ClosedImage;
        private bool m_bHovering = false;
        private bool m_bSelected = false;

        private OutlookBar m_Outlookbar;
        /// <summary>
        /// Internal so ItemSelector can measure AppCaption when sizing its width.
        /// </summary>
        internal RobViewPluginBase m_Plugin;
        Font m_Font;
        Font m_FontSelected;

        bool m_GroupStyle = false;
        bool m_Hidden = false;

        internal bool Hidden
        {
            get { return m_Hidden; }
            set { m_Hidden = value; }
        }

        /// <summary>
        /// RemoveItem matches items by this plugin reference.
        /// </summary>
        internal RobViewPluginBase SelectedPlugin
        {
            get { return m_Plugin; }
        }

        internal bool Selected
        {
            get { return m_bSelected; }
            set
            {
                m_bSelected = value;

                Invalidate();
                // Deselecting, for example by a second click, only repaints and does not notify
                // the bar.
                if (m_bSelected)
                {
                    m_Outlookbar.NotifySelectedItem(this);
                }
            }

        }

        internal bool UseGroupStyle
        {
            get
            {
                return m_GroupStyle;
            }
            set
            {
                m_GroupStyle = value;
                if (m_GroupStyle)
                {
                    // This branch loads no images, so an item keeps the compact-style images the
                    // constructor loaded.
                    this.Size = new Size(80, 50);
                    this.m_Font = new Font("Arial", 12, FontStyle.Regular);
                    this.m_FontSelected = new Font("Arial", 12, FontStyle.Bold);

                    this.Font = this.m_FontSelected;
                }
                else
                {
                    this.Size = new Size(80, 40);
                    this.m_Font = new Font("Arial", 10, FontStyle.Regular);
                    this.m_FontSelected = new Font("Arial", 10, FontStyle.Bold);

                    this.Font = this.m_FontSelected;
                    // With a plugin image both states show the same picture.
                    m_OpenImage = m_Plugin.Image != null ? m_Plugin.Image : MainForm.theRobView.GUI.LoadEmbeddedImage("box.png", this.GetType());
                    m_ClosedImage = m_Plugin.Image != null ? m_Plugin.Image : MainForm.theRobView.GUI.LoadEmbeddedImage("box_closed.png", this.GetType());
                }

            }

        }

        public OutlookbarItem(OutlookBar outlookBar, RobViewPluginBase plugin)
        {
            this.m_Outlookbar = outlookBar;
            this.m_Plugin = plugin;

            // The plugin's Name decides the item's alphabetical slot in ItemSelector.AddItem.
            this.Name = m_Plugin.Name;
            this.Dock = DockStyle.Top;
            this.SetStyle(
            ControlStyles.UserPaint |
            ControlStyles.AllPaintingInWmPaint |
            ControlStyles.OptimizedDoubleBuffer,
            true);
            this.MouseEnter += OutlookbarButton_MouseEnter;
            this.MouseLeave += OutlookbarButton_MouseLeave;
            this.Click += OutlookbarButton_Click;

            // Must run after m_Plugin is set, because the compact branch reads m_Plugin.Image and
            // the icons are loaded only here.
            UseGroupStyle = false;
        }

        private void OutlookbarButton_Click(object sender, EventArgs e)
        {
            // Toggles, so a second click clears the selection.
            this.Selected = !m_bSelected;
        }

        void OutlookbarButton_MouseLeave(object sender, System.EventArgs e)
        {
            this.m_bHovering = false;
            Invalidate();
        }

        void OutlookbarButton_MouseEnter(object sender, System.EventArgs e)
        {
            this.m_bHovering = true;
            m_Outlookbar.NotifyHoverItem(this);
            Invalidate();
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // leave empty!
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            // Brushes are rebuilt on every paint, so the gradients follow the current size.
            m_NormalBrush = new System.Drawing.Drawing2D.LinearGradientBrush(this.ClientRectangle, Color.WhiteSmoke, Color.Gray, System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal);
            m_HoverBrush = new System.Drawing.Drawing2D.LinearGradientBrush(this.ClientRectangle, Color.WhiteSmoke, Color.LightGray, System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal);
            m_SelectedBrush = new System.Drawing.Drawing2D.LinearGradientBrush(this.ClientRectangle, Color.WhiteSmoke, Color.FromArgb(0xBF, 0x45, 0x00), System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal);

            // Hover and selection share the highlight brush.
            pevent.Graphics.FillRectangle(m_bSelected || m_bHovering ? m_SelectedBrush : m_NormalBrush, this.ClientRectangle);
            ControlPaint.DrawBorder3D(pevent.Graphics, ClientRectangle);
            if (m_GroupStyle)
            {
                // Large layout: text at x 60 and a 32x32 icon centred on Height/2.
                pevent.Graphics.DrawString(m_Plugin.AppCaption, m_bHovering ? m_FontSelected : m_Font, SystemBrushes.ControlText, new PointF(60, Height / 2 - 10));
                pevent.Graphics.DrawImage(m_bHovering ? m_OpenImage : m_ClosedImage, 10, this.Height / 2 - 16, 32, 32);
            }
            else
            {
                // Compact layout: text at x 50 and a 24x24 icon. Example: Height 40 puts the text
                // at y 10 and the icon at y 8.
                pevent.Graphics.DrawString(m_Plugin.AppCaption, m_bHovering ? m_FontSelected : m_Font, SystemBrushes.ControlText, new PointF(50, Height / 2 - 10));
                pevent.Graphics.DrawImage(m_bHovering ? m_OpenImage : m_ClosedImage, 10, this.Height / 2 - 12, 24, 24);
            }
        }

    }
}
