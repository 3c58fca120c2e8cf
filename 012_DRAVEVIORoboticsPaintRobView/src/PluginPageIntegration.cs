/*
 * Hosts one plugin inside a WinForms Panel. The plugin's PluginBase control sits in a bordered
 * work-area panel that fills the page, and the plugin's optional ToolStrip menu is styled and
 * docked on top. The page follows the plugin's MenuChanged event to swap in a new menu, keeps the
 * plugin control filling or scrollable as the page resizes, and tells the plugin to show itself
 * when the page gains focus. On dispose it detaches the plugin control, the menu and the event
 * handler so the plugin lives on after the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView
{
    internal class PluginPageIntegration : Panel
    {  
        #region Members

        /// <summary>
        /// Plugin shown on this page; its PluginBase control and Menu are hosted here but removed
        /// again before the page is disposed.
        /// </summary>
        RobViewPluginBase m_Plugin;
        ToolStrip m_PluginMenu;

        #endregion Members

        #region Component Designer generated code

        private Panel WorkAreaPanel;

        #endregion Component Designer generated code

        #region Construction and destruction
        
        public PluginPageIntegration(RobViewPluginBase plugin)
        {                        
            InitializeComponent();

            m_Plugin = plugin;
            // Subscribed so later menu swaps reach this page; the handler is removed again in
            // Dispose.
            m_Plugin.MenuChanged += new EventHandler(m_Plugin_MenuChagned);

            m_PluginMenu = plugin.Menu;

            // Both panels take the plugin's AutoScroll setting, which PluginPage_SizeChanged then
            // uses to choose between filling and scrolling.
            this.AutoScroll = WorkAreaPanel.AutoScroll = plugin.PluginBase.AutoScroll;

            WorkAreaPanel.Controls.Add(plugin.PluginBase);
            this.Dock = DockStyle.Fill;
            WorkAreaPanel.Dock = DockStyle.Fill;

            // Update the plugine panel size
            this.SizeChanged += new EventHandler(PluginPage_SizeChanged);

            // Update plugin when panel gets input focus
            this.Enter += new System.EventHandler(this.PluginPage_Enter);

            // The work area is added before the menu, so the top-docked menu, being later in the
            // collection, is laid out first and the fill-docked panel takes the remaining space.
            Controls.Add(WorkAreaPanel);

            if (m_PluginMenu != null)
            {
                InitPluginMenu();
                Controls.Add(m_PluginMenu);
            }
        }
                              

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Remove the control from the forms controls since it is
            // going to live on after we've been disposed.
            WorkAreaPanel.Controls.Remove(m_Plugin.PluginBase);
            Controls.Remove(m_PluginMenu);

            // Unsubscribing with a new delegate works because delegates to the same instance
            // method compare equal; without it the plugin would keep referencing and calling this
            // disposed page.
            m_Plugin.MenuChanged -= new EventHandler(m_Plugin_MenuChagned);

            base.Dispose( disposing );
        }        

        #endregion Construction and destruction
        
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.WorkAreaPanel = new System.Windows.Forms.Panel();
            // 
            // WorkAreaPanel
            // 
            this.WorkAreaPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.None));
            this.WorkAreaPanel.AutoScroll = true;
            this.WorkAreaPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.WorkAreaPanel.Location = new System.Drawing.Point(0, 32);
            this.WorkAreaPanel.Name = "WorkAreaPanel";
            this.WorkAreaPanel.Size = new System.Drawing.Size(200, 100);
            this.WorkAreaPanel.TabIndex = 0;
        }
        #endregion

        #region Event handlers
        private void PluginPage_Enter(object sender, System.EventArgs e)
        {
            // Passes null to Show each time the page gets input focus.
            m_Plugin.Show(null);
        }
                
        /// <summary>
        /// Check if the pluginpage dose not fit in the work area and make some adjustments if it dosen't
        /// </summary>
        private void PluginPage_SizeChanged(object sender, System.EventArgs e)
        {
            // Docking is released first so the size can be set by hand when the plugin does not
            // fit.
            m_Plugin.PluginBase.Dock = DockStyle.None;

            // With AutoScroll off, or when the plugin fits in both directions, it simply fills the
            // work area.
            if (this.AutoScroll == false || (m_Plugin.PluginBase.Width <= WorkAreaPanel.Width && m_Plugin.PluginBase.Height <= WorkAreaPanel.Height))
            {
                m_Plugin.PluginBase.Dock = DockStyle.Fill;
                return;
            }

            // Otherwise each dimension grows to at least the work area's. For a 400×300 work area
            // and a 600×200 plugin, the result is 600×300, so only the width overflows and no gap
            // is left below.
            if (m_Plugin.PluginBase.Width <= WorkAreaPanel.Width) 
            {
                m_Plugin.PluginBase.Width = WorkAreaPanel.Width;
            }

            if (m_Plugin.PluginBase.Height <= WorkAreaPanel.Height)
            {
                m_Plugin.PluginBase.Height = WorkAreaPanel.Height;
            }

            // Positive offsets are reset so the oversized control starts at the top-left of the
            // scrollable area.
            if (m_Plugin.PluginBase.Left > 0)
            {
                m_Plugin.PluginBase.Left = 0;
            }

            if (m_Plugin.PluginBase.Top > 0)
            {
                m_Plugin.PluginBase.Top = 0;
            }
        }
                
        #endregion

        #region Plugins
        private void m_Plugin_MenuChagned(object sender, EventArgs e)
        {
            // The swap is queued onto this control's UI thread through BeginInvokeCheckDisposed
            // rather than run inline in the event handler.
            this.BeginInvokeCheckDisposed(new Action(() =>
                {
                    if (m_PluginMenu != null)
                    {
                        Controls.Remove(m_PluginMenu);
                    }

                    // The old menu is dropped and the plugin's current Menu taken; it is added
                    // last so it docks above the work area as in the constructor.
                    m_PluginMenu = m_Plugin.Menu;

                    InitPluginMenu();

                    Controls.Add(m_PluginMenu);
                }));
        }

        internal void InitPluginMenu()
        {
            if (m_PluginMenu != null)
            {
                // Layout is suspended while the strip's font, size, docking and renderer change,
                // then runs once at ResumeLayout.
                SuspendLayout();

                m_PluginMenu.Font = new System.Drawing.Font("Arial", 11.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                // AutoSize is turned off so the fixed 32-pixel height holds, matching the 32×32
                // image scaling size.
                m_PluginMenu.AutoSize = false;
                m_PluginMenu.Dock = DockStyle.Top;
                m_PluginMenu.GripStyle = ToolStripGripStyle.Hidden;

                m_PluginMenu.ImageScalingSize = new System.Drawing.Size(32, 32);
                m_PluginMenu.Height = 32;

                m_PluginMenu.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
                m_PluginMenu.Visible = true;

                //Set a custom strip renderer to get a falt bold style
                m_PluginMenu.Renderer = new PluginMenuRenderer();
                
                ResumeLayout();
            }
        }           

        #endregion Plugins
    }
}
