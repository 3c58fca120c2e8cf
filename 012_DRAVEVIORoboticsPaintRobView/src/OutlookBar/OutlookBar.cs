using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.OutlookBar
{
    /// <summary>
    /// This class is the Outlookbar. It virtually consists of two sections:
    /// 
    /// 1. Left hand side - MenuText bar (text can be set to anthing)
    /// 2. Right hand side - Groups &amp; Items (canot be changed after initialization)
    /// 
    /// The outlookbar behaves in different ways depending on how many
    /// items are defined:
    /// 
    /// 1. If there is only a single item in the OutlookBar, the item
    ///    will appear directly in the menu, without a heading.
    /// 2. If a single toplevel-item has any additional items defined
    ///    in teh itemlist, it will appear without heading but all its
    ///    item-items will appear below the item.
    /// 3. If more than one group is defined, all the toplevel-items of
    ///    the group and the groups-item will appear below the group.
    ///    E.g. the same behavior as 2. for each group.
    /// </summary>
    public class OutlookBar : System.Windows.Forms.UserControl
    {
        // All groups, either wrapped groups of groups which are defined by a plugin
        // or just a plugin (which will wrap this in a arbitary group)
        private List<OutlookbarGroup> m_Groups = new List<OutlookbarGroup>();

        private ItemSelector m_ItemSelector;

        private string m_MenuText = "RobView 5 - Main Menu";

        private OutlookbarGroup m_SelectedGroup;

        private OutlookbarItem m_SelectedItem;

        private Font m_MenuInfoFont;

        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Panel panel1;

        internal System.Windows.Forms.SplitContainer splitContainer1;

        public string MenuText { get => m_MenuText; set => m_MenuText = value; }

        public OutlookBar()
        {
            InitializeComponent();
            // The bar starts hidden. The VisibleChanged handler is attached afterwards, so this
            // initial hide does not run it.
            this.Visible = false;

            this.AutoScroll = true;

            this.m_ItemSelector = new ItemSelector();

            VisibleChanged += OutlookBar_VisibleChanged;
        }

        /// <summary>
        /// Updates the whole menu based on settings in the UAS class.
        /// </summary>
        internal void UpdateMenuBasedOnUAS()
        {
            this.BeginInvokeCheckDisposed(delegate
            {
                // Update all groups
                foreach (OutlookbarGroup group in this.m_Groups)
                {
                    // This counts only items left unhidden. When the count is zero the group is
                    // hidden too.
                    int itemCount = 0;

                    // Update all items within the group
                    foreach (OutlookbarItem item in group.Items)
                    {
                        if (item.m_Plugin.HiddenByUAS)
                        {
                            item.Hidden = true;

                            // Only standalone entries toggle Visible, because they sit directly in
                            // the panel. Items inside a group are only flagged Hidden.
                            if (item.UseGroupStyle == true)
                            {
                                item.Visible = false;
                            }
                        }
                        else
                        {
                            item.Hidden = false;

                            if (item.UseGroupStyle == true)
                            {
                                item.Visible = true;
                            }

                            itemCount++;

                        }
                    }

                    // If there are no visible items in the group, group will be hidden too
                    group.Visible = itemCount > 0 ? true : false;
                }
            });
        }

        internal void RepositionGUI()
        {
            if (this.Visible == true)
            {
                // This only runs while the bar is visible. Group items are laid out again only if
                // the selector is currently showing.
                MainForm.theApp.ShowStartMenu(true);

                if (m_ItemSelector.Visible == true && m_SelectedGroup != null)
                {
                    m_SelectedGroup.ShowOrHideGroupItems();
                }
            }
        }

        /// <summary>
        /// Adjusts the height of the OutlookBar when it becomes visible and
        /// deselects the selected group when it gets hidden.
        /// </summary>
        private void OutlookBar_VisibleChanged(object sender, System.EventArgs e)
        {
            if (this.Visible == true)
            {
                this.AdjustOutlookbarHeight();
            }
            else
            {
                // Hiding the bar closes any open group so its items do not stay shown.
                if (this.m_SelectedGroup != null)
                {
                    this.m_SelectedGroup.Selected = false;
                }

            }
        }

        /// <summary>
        /// Notifies the app that this group has been selected. This method is
        /// used internally by the group to tell the rest of the OutlookBar what
        /// group just got selected.
        /// 
        /// When we notify outlookbar, outlookbar will deselect any previous
        /// group.
        /// </summary>
        /// <param name="group">Selected group.</param>
        internal void NotifySelectedGroup(OutlookbarGroup selectedGroup)
        {
            // If selected group has changed
            if (selectedGroup != this.m_SelectedGroup)
            {
                // Deselect previous group
                if (this.m_SelectedGroup != null)
                {
                    // The previous group is closed before the new one is stored, so at most one
                    // group is open.
                    this.m_SelectedGroup.Selected = false;
                }

                // Set new selected group
                this.m_SelectedGroup = selectedGroup;
            }
        }

        /// <summary>
        /// Notifies the app that this item has been hovered over. It is used internally by
        /// by the items to tell outlookbar that they got hovered over (by mouse). This is
        /// used to show the appropriate group items.
        /// </summary>
        /// <param name="newItem"></param>
        internal void NotifyHoverItem(OutlookbarItem hoverItem)
        {
            // If mouse over item which does not belong to selected group, deselect the group...
            if (this.m_SelectedGroup != null && this.m_SelectedGroup.Items.Contains(hoverItem) == false)
            {
                // Hovering an item outside the open group closes that group. m_SelectedGroup keeps
                // its reference.
                this.m_SelectedGroup.Selected = false;
            }
        }

        /// <summary>
        /// Notifies the app that this item has been selected. This method is
        /// used internally from by the group to tell the rest of the OutlookBar what
        /// item got selected (by mouse klick).
        /// </summary>
        /// <param name="selectedItem">Selected item</param>
        internal void NotifySelectedItem(OutlookbarItem selectedItem)
        {
            // Sanity by default
            this.m_SelectedItem = selectedItem;

            // If we selected an group icon, deselect the group members
            if (this.m_SelectedGroup != null)
            {
                this.m_SelectedGroup.Selected = false;
            }

            // Notify the item that it has been selected...
            if (this.m_SelectedItem != null)
            {
                // The item's Selected flag is cleared, then its plugin is activated with this bar
                // as sender.
                this.m_SelectedItem.Selected = false;

                if (this.m_SelectedItem.SelectedPlugin != null)
                {
                    this.m_SelectedItem.SelectedPlugin.Activate(this, null);
                }
            }

            // Both menus are hidden even when selectedItem is null.
            MainForm.theApp.ShowStartMenu(false);
            // Also hide the mainmenu
            MainForm.theApp.HideMainMenu();
        }

        /// <summary>
        /// Adds a new plugin to the outlookbar. A plugin will be displayed
        /// within a RobView-defined group. If no group caption is defined
        /// within the plugin, the plugin is not added.
        /// </summary>
        /// <param name="plugin">Plugin to add.</param>
        public void AddPlugin(RobViewPluginBase plugin)
        {
            // Add the plugin to the specified group.
            if (!string.IsNullOrEmpty(plugin.GroupCaption))
            {
                OutlookbarGroup group = this.AddGroup(plugin);
                group.AddItem(plugin);
            }
        }

        /// <summary>
        /// Removes a menu item from the OutlookBar.
        /// </summary>
        /// <param name="app">App/Plugin to remove.</param>
        internal void RemovePlugin(RobViewPluginBase app)
        {
            OutlookbarGroup group = this.FindGroup(app);

            if (group != null)
            {
                // Removing the last item drops the whole group instead of leaving an empty one.
                // The panel controls are not touched here.
                if (group.Items.Count > 1)
                {
                    group.RemoveItem(app);
                }
                else
                {
                    lock (m_Groups)
                    {
                        this.m_Groups.Remove(group);
                    }
                }
            }
        }

        /// <summary>
        /// Finds a specific group defined by the plugin.
        /// </summary>
        /// <param name="plugin">Plugin for which to find the group.</param>
        private OutlookbarGroup FindGroup(RobViewPluginBase app)
        {
            lock (m_Groups)
            {
                foreach (OutlookbarGroup group in this.m_Groups)
                {
                    // Groups are matched by GroupName and ignore case, not by the GroupCaption
                    // that AddPlugin checks. "Tools" and "tools" share one group.
                    if (group.Name.Equals(app.GroupName, System.StringComparison.OrdinalIgnoreCase))
                    {
                        return group;
                    }
                }
            }

            return null;
        }

        internal void OrganizeMenuItems()
        {
            try
            {
                if (this.InvokeRequired)
                {
                    // The method re-posts itself to the UI thread and returns. The lock and
                    // rebuild happen there.
                    BeginInvoke(new MethodInvoker(OrganizeMenuItems));
                }
                else
                {
                    lock (m_Groups)
                    {
                        // Clear panel
                        this.splitContainer1.Panel2.Controls.Clear();

                        // Add new items
                        foreach (OutlookbarGroup group in this.m_Groups)
                        {
                            // A lone item becomes a standalone entry unless its plugin forces a
                            // group. UseGroupStyle marks it so UAS updates toggle its Visible
                            // directly.
                            if (group.Items.Count == 1 && group.Items[0].m_Plugin.ForceCreateGroup == false)
                            {
                                // If only one item and the group should be
                                // shown as a single menu item, add single item instead of
                                // group
                                group.Items[0].UseGroupStyle = true;
                                AddMenuItem(group.Items[0]);
                            }
                            else
                            {
                                // Add ordinary group
                                AddMenuItem(group);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed, so callers get no sign that the rebuild did
                // not finish.
                Logger.Internal.LogException(e);
            }
        }

        internal ItemSelector ItemSelector => this.m_ItemSelector;

        public System.Collections.Generic.IList<OutlookbarGroup> Groups
        {
            get
            {
                lock (m_Groups)
                {
                    // AsReadOnly wraps the live list rather than copying it, so later additions
                    // show through. The lock covers only creating the wrapper.
                    return this.m_Groups.AsReadOnly();
                }
            }
        }

        private delegate void AddMenuItemDelegate(Control ctrl);
        private void AddMenuItem(Control ctrl)
        {
            // Because this method is recursive, it's simplest to invoke here
            if (this.InvokeRequired)
            {
                // This queues the call on the UI thread and returns at once, so the control is not
                // yet in the panel when this returns.
                BeginInvoke(new AddMenuItemDelegate(AddMenuItem), new object[] { ctrl });
            }
            else
            {
                int index = 0;
                for (index = 0; index < this.splitContainer1.Panel2.Controls.Count; index++)
                {
                    // This places ctrl before the first existing control whose name sorts at or
                    // below its own, so the panel stays in descending name order. If no such
                    // control exists, index ends at Count and ctrl goes last. Example: with D,B
                    // present, adding C stops at B (index 1), giving D,C,B.
                    if (ctrl.Name.CompareTo(this.splitContainer1.Panel2.Controls[index].Name) >= 0)
                    {
                        break;
                    }
                }
                this.splitContainer1.Panel2.Controls.Add(ctrl);  // just add
                // Add always appends, so the control is moved to its sorted position afterwards.
                this.splitContainer1.Panel2.Controls.SetChildIndex(ctrl, index);
            }
        }

        private OutlookbarGroup AddGroup(RobViewPluginBase plugin)
        {
            OutlookbarGroup group;
            lock (m_Groups)
            {
                // Lookup and insertion happen under one lock, so concurrent plugins with the same
                // group name end up in a single group. The nested lock in FindGroup is re-entrant
                // on the same thread.
                group = FindGroup(plugin);
                if (group != null)
                {
                    // If there's an image, the image from the first plugin
                    // registered with an image is used. That particular image
                    // will stay for the rest of the session.
                    if (group.Image == null && plugin.GroupImage != null)
                    {
                        // Only the first non-null image is kept. Later plugins in the same group
                        // cannot replace it.
                        group.Image = plugin.GroupImage;
                    }

                    return group;
                }

                group = new OutlookbarGroup(this, plugin);

                this.m_Groups.Add(group);
            }

            return group;
        }

        private bool HasVisibleItems(OutlookbarGroup group)
        {
            foreach (OutlookbarItem item in group.Items)
            {
                if (item.Hidden == false)
                {
                    return true;
                }
            }

            return false;
        }

        private void AdjustOutlookbarHeight()
        {
            // Check total height available
            int totalHeight = this.Parent.ClientRectangle.Height;
            int groupsHeight = 0;

            // Add height of all groups
            lock (m_Groups)
            {
                foreach (OutlookbarGroup group in this.m_Groups)
                {
                    // Groups whose items are all Hidden add no height, which matches the groups
                    // UpdateMenuBasedOnUAS hides.
                    if (HasVisibleItems(group))
                    {
                        groupsHeight += group.Height;
                    }
                }
            }

            // Add a little bit gap at the end of outlookbar
            groupsHeight += 4;

            // If groups height is more than available height for outlook bar
            if (groupsHeight > totalHeight)
            {
                groupsHeight = totalHeight;
            }

            // The new Top keeps the bar's bottom edge where it is. Example: Bottom 500, groups 180
            // plus the 4 px gap gives Top 316 and Height 184.
            int diff = this.Bottom - groupsHeight;

            if (diff < 0)
            {
                // If the content is taller than the space above the bottom edge, the height
                // shrinks to Bottom and Top becomes 0. Example: Bottom 300 and height 350 give
                // diff -50, so Height is 300 and Top is 0.
                groupsHeight += diff;
                diff = this.Bottom - groupsHeight;
            }

            if (diff >= 0)
            {
                this.Top = diff;
                this.Height = groupsHeight;
            }
        }

        private void OutlookBar_Load(object sender, System.EventArgs e)
        {
            // The selector is added to the parent, not to this control, so it can show outside the
            // bar's bounds.
            this.Parent.Controls.Add(this.m_ItemSelector);
        }

        void panel1_Paint(object sender, PaintEventArgs e)
        {
            if (m_MenuInfoFont == null)
            {
                // The font is created on first paint and reused for every later paint.
                m_MenuInfoFont = new Font("Arial", 12, FontStyle.Bold);
            }

            // LinearGradientBrush throws on a rectangle with zero width or height, which happens
            // while the control is collapsed.
            if (this.ClientRectangle.Height > 0 && this.ClientRectangle.Width > 0)
            {
                System.Drawing.Brush backgroundGradientBrush = new LinearGradientBrush(this.ClientRectangle,
                                                          System.Drawing.Color.WhiteSmoke, System.Drawing.Color.Gray,
                                                          LinearGradientMode.Vertical);

                e.Graphics.FillRectangle(backgroundGradientBrush, e.ClipRectangle);
            }

            // Rotate text - don't move out of here, not good enough for resizeable!
            e.Graphics.RotateTransform(-90);
            // After the -90° rotation the x axis points up. x = -(Panel1.Bottom - 10) starts the
            // text 10 px above the panel's bottom, reading upward. Example: with Bottom 102 it is
            // drawn at x -92, which is screen point (0, 92).
            e.Graphics.DrawString(m_MenuText, m_MenuInfoFont, System.Drawing.Brushes.Black, -(this.splitContainer1.Panel1.Bottom - 10), 0);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.panel1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.AutoScroll = true;
            this.splitContainer1.Size = new System.Drawing.Size(302, 102);
            this.splitContainer1.SplitterDistance = 25;
            this.splitContainer1.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.DimGray;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(27, 102);
            this.panel1.TabIndex = 1;
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            // 
            // OutlookBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.splitContainer1);
            this.DoubleBuffered = true;
            this.Name = "OutlookBar";
            this.Size = new System.Drawing.Size(302, 102);
            this.Load += new System.EventHandler(this.OutlookBar_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
