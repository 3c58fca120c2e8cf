/*
 * Owner-painted header in the Outlookbar for one plugin group, owning that group's OutlookbarItem
 * list. Selecting it, by click or just by hovering, repaints it and tells the bar. It then places
 * the bar's ItemSelector to the header's right and fills it with this group's items; deselecting
 * hides the selector. When the plugin supplies no group image, embedded box images are used
 * instead. Painting is fully custom: background erase is suppressed and a gradient, 3D border,
 * caption, icon and, when items exist, an arrow are drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.OutlookBar
{
    public class OutlookbarGroup : Control
    {
        /// <summary>
        /// Exposed read-only through Items, appended by AddItem and removed by plugin identity in
        /// RemoveItem.
        /// </summary>
        List<OutlookbarItem> m_Items = new List<OutlookbarItem>();
        private Brush m_NormalBrush;
        private Brush m_HoverBrush;
        private Brush m_SelectedBrush;
        private System.Drawing.Image m_OpenImage;
        private System.Drawing.Image m_ClosedImage;
        private bool m_bHovering = false;
        private bool m_bSelected = false;
        /// <summary>
        /// Internal so ItemSelector can clamp its height to the bar's Bottom.
        /// </summary>
        internal OutlookBar m_Outlookbar;
        Font m_Font;
        Font m_FontSelected;


        private System.Drawing.Image m_Image;
        internal System.Drawing.Image Image
        {
            get { return m_Image; }
            set
            {
                m_Image = value;
                // Reloads both open and closed images so they follow the new value or fall back to
                // the embedded ones on null.
                LoadGroupImages();
            }
        }

        RobViewPluginBase m_Plugin;
        public IList<OutlookbarItem> Items
        {
            get { return m_Items.AsReadOnly(); }
        }

        public OutlookbarItem AddItem(RobViewPluginBase plugin)
        {
            // Items are appended unsorted; ItemSelector orders them by Name when it shows them.
            OutlookbarItem item = new OutlookbarItem(m_Outlookbar, plugin);
            m_Items.Add(item);
            return item;
        }

        internal void RemoveItem(RobViewPluginBase app)
        {
            OutlookbarItem foundItem;

            lock (m_Items)
            {
                // Compares plugins by reference. Only the first match is removed, and no match
                // leaves the list unchanged.
                foundItem = m_Items.Where(x => x.SelectedPlugin == app).FirstOrDefault();
                if (foundItem != null)
                {
                    m_Items.Remove(foundItem);
                }
            }
        }
        internal bool Selected
        {
            get { return m_bSelected; }
            set
            {
                m_bSelected = value;

                Invalidate();
                // The bar is told only about selection, and this happens before the item selector
                // is shown.
                if (m_bSelected)
                    m_Outlookbar.NotifySelectedGroup(this);
                ShowOrHideGroupItems();
            }

        }

        internal void ShowOrHideGroupItems()
        {
            if (m_Outlookbar.ItemSelector != null)
            {
                if (m_bSelected)
                {
                    // Shifts the header's top-right corner by the bar's and Panel2's locations.
                    // Example: Right 200, Top 50, bar at (10,20), Panel2 at (0,100) gives
                    // (210,170).
                    Point local = new Point(Right, Top);
                    Point offset = m_Outlookbar.Location;
                    offset.Offset(m_Outlookbar.splitContainer1.Panel2.Location);
                    local.Offset(offset);
                    m_Outlookbar.ItemSelector.Location = local;

                    // With no ItemSelector on the bar, selection changes only repaint.
                    m_Outlookbar.ItemSelector.ShowItems(this);
                }
                else
                    m_Outlookbar.ItemSelector.Hide();
            }
        }

        public OutlookbarGroup(OutlookBar outlookbar, RobViewPluginBase plugin)
        {
            m_Outlookbar = outlookbar;
            m_Image = plugin.GroupImage;
            m_Plugin = plugin;
            this.Name = plugin.GroupName;
            this.Dock = DockStyle.Top;
            this.Size = new Size(80, 50);
            this.SetStyle(
            ControlStyles.UserPaint |
            ControlStyles.AllPaintingInWmPaint |
            ControlStyles.OptimizedDoubleBuffer,
            true);
            this.MouseEnter += OutlookbarButton_MouseEnter;
            this.MouseLeave += OutlookbarButton_MouseLeave;
            this.Click += OutlookbarButton_Click;

            this.m_Font = new Font("Arial", 12, FontStyle.Regular);
            this.m_FontSelected = new Font("Arial", 12, FontStyle.Bold);

            // The control's Font is set bold, but OnPaint picks m_Font or m_FontSelected
            // explicitly.
            this.Font = this.m_FontSelected;

            LoadGroupImages();
        }

        private void LoadGroupImages()
        {
            // With a plugin image both states show the same picture.
            m_OpenImage = m_Image != null ? m_Image : MainForm.theRobView.GUI.LoadEmbeddedImage("box.png", this.GetType());
            m_ClosedImage = m_Image != null ? m_Image : MainForm.theRobView.GUI.LoadEmbeddedImage("box_closed.png", this.GetType());
        }

        private void OutlookbarButton_Click(object sender, EventArgs e)
        {
            this.Selected = true;
        }

        void OutlookbarButton_MouseLeave(object sender, System.EventArgs e)
        {
            this.m_bHovering = false;
            Invalidate();
        }

        void OutlookbarButton_MouseEnter(object sender, System.EventArgs e)
        {
            this.m_bHovering = true;
            // Hovering alone selects the group, so moving across headers switches the open list
            // without a click.
            this.Selected = true;
            Invalidate();
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // leave empty!
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            // Each brush is built once, laid out on the ClientRectangle size at first paint.
            if (m_NormalBrush == null)
                m_NormalBrush = new System.Drawing.Drawing2D.LinearGradientBrush(this.ClientRectangle, Color.WhiteSmoke, Color.Gray, System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal);
            if (m_HoverBrush == null)
                m_HoverBrush = new System.Drawing.Drawing2D.LinearGradientBrush(this.ClientRectangle, Color.WhiteSmoke, Color.LightGray, System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal);

            if (m_SelectedBrush == null)
                m_SelectedBrush = new System.Drawing.Drawing2D.LinearGradientBrush(this.ClientRectangle, Color.WhiteSmoke, Color.FromArgb(0xBF, 0x45, 0x00), System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal);

            // Selected takes precedence over hover, and hover over normal.
            pevent.Graphics.FillRectangle(m_bSelected ? m_SelectedBrush : m_bHovering ? m_HoverBrush : m_NormalBrush, this.ClientRectangle);
            ControlPaint.DrawBorder3D(pevent.Graphics, ClientRectangle);
            // The bold font and open image are used only while hovering. The 32x32 icon at x 10 is
            // centred on Height/2.
            pevent.Graphics.DrawString(m_Plugin.GroupCaption, m_bHovering ? m_FontSelected : m_Font, SystemBrushes.ControlText, new PointF(60, Height / 2 - 10));
            pevent.Graphics.DrawImage(m_bHovering ? m_OpenImage : m_ClosedImage, 10, this.Height / 2 - 16, 32, 32);

            if (m_Items.Count > 0)
            {
                Point[] arrow = new Point[3];
                // Example: Width 80, Height 50 gives tip (75,25) and base (68,22),(68,28), a small
                // right-pointing triangle.
                arrow[0] = new Point(this.Width - 5, this.Height / 2);
                arrow[1] = new Point(arrow[0].X - 7, arrow[0].Y - 3);
                arrow[2] = new Point(arrow[0].X - 7, arrow[0].Y + 3);
                pevent.Graphics.FillPolygon(Brushes.Black, arrow);
            }

        }

    }
}
