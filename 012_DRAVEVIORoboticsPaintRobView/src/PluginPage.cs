/*
 * A tab page that hosts one plugin: the plugin's PluginBase control sits in WorkAreaPanel, and the
 * plugin's optional ToolStrip is docked above it. The page listens to the plugin's MenuChanged
 * event to swap in a new menu, and it refits the plugin on every resize. Its context menu, opened
 * through OnRightClickTab, closes this or other plugins or stores this plugin as the startup
 * plugin in Config. WndProc dismisses the application's popups when the page is clicked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.Configuration;


namespace DRAVEVIO.Robotics.Paint.RobView
{
	/// <summary>
	/// Containes a reference to the TabPage corresponding to the PlugIn.
	/// Simplifies keeping track of which PlugIns are inserted in the TabPage container.
	/// </summary>
	/// <remarks>
	///	This class is declared as internal because the users of RobView should not be able to mess with the TabPages.
	/// The users should only be capable of adding PlugIns to RobView.
	/// </remarks>
	internal class PluginPage : TabPage
	{
		/// <summary>
		/// Win32 WM_MOUSEACTIVATE message (0x21), sent when the page is clicked; WndProc handles
		/// it.
		/// </summary>
		private const int WM_MOUSEACTIVATE = 33;
		private RobViewPluginBase m_Plugin;
		private ToolStrip m_PluginMenu;
		private ContextMenuStrip ctxPageMenu;
		private System.ComponentModel.IContainer components;
		private ToolStripMenuItem mnuClose;
		private ToolStripMenuItem mnuCloseAllButThis;
		private ToolStripSeparator mnuSeperator;
		private ToolStripMenuItem mnuSetAsStartup;
		internal Panel WorkAreaPanel;

		/// <summary>
		/// Initializes a new instance of the PluginPage class.
		/// </summary>
		internal PluginPage(RobViewPluginBase plugin) : base(plugin.AppCaption)
		{
			InitializeComponent();

			// Double buffering reduces flicker while the hosted plugin repaints.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			UpdateStyles();

			m_Plugin = plugin;
			m_Plugin.MenuChanged += new EventHandler(m_Plugin_MenuChagned);
			m_PluginMenu = plugin.Menu;
			// The page and the panel both copy the plugin's AutoScroll setting; UpdatePluginSize
			// reads the page's AutoScroll to choose between filling and scrolling.
			AutoScroll = WorkAreaPanel.AutoScroll = plugin.PluginBase.AutoScroll;
			// Container for the Plugin
			WorkAreaPanel.Controls.Add(plugin.PluginBase);
			WorkAreaPanel.Dock = DockStyle.Fill;
			//Indicates that the workarea has been resized, update the plugin.
			this.SizeChanged += new EventHandler(PluginPage_SizeChanged);
			// Entering the tab shows the plugin and records it in the navigation history.
			this.Enter += new EventHandler(PluginPage_Enter);

			// Add the PlugIn to the Controls collection
			Controls.Add(WorkAreaPanel);
			// The menu is optional; without it only the work area is added.
			if (m_PluginMenu != null)
			{
				InitPluginMenu();
				Controls.Add(m_PluginMenu);
			}

			mnuClose.Click += new EventHandler(mnuClose_Click);
			mnuCloseAllButThis.Click += new EventHandler(mnuCloseAllButThis_Click);
			mnuSetAsStartup.Click += new EventHandler(mnuSetAsStartup_Click);

			// Image Index
			if (m_Plugin.Image != null)
				this.ImageIndex = MainForm.theApp.AddPluginImage(m_Plugin.Image, Color.Transparent);
			else
				PluginAPI.Logger.Internal.LogWarningMessage(m_Plugin.Name, "Plugin Image (for tabpage) does not exist.");
		}

		protected override void Dispose(bool disposing)
		{
			// The plugin's control and menu are removed before base.Dispose, which disposes child
			// controls, so the plugin objects survive this page.
			WorkAreaPanel.Controls.Remove(this.m_Plugin.PluginBase);
			this.Controls.Remove(this.m_PluginMenu);
			base.Dispose(disposing);

            if (ctxPageMenu != null)
            {
                ctxPageMenu.Dispose();
                ctxPageMenu = null;
            }

			// A new delegate with the same target and method is equal to the stored one, so this
			// removes the subscription.
			m_Plugin.MenuChanged -= new EventHandler(m_Plugin_MenuChagned);
		}

		void m_Plugin_MenuChagned(object sender, EventArgs e)
		{
            // The swap is queued through BeginInvokeCheckDisposed instead of running inline in the
            // event raiser.
            Extensions.BeginInvokeCheckDisposed(this, () =>
            {
                if (m_PluginMenu != null)
                {
                    // The old menu is removed first so that only one menu is docked at the top.
                    Controls.Remove(m_PluginMenu);
                }

                m_PluginMenu = m_Plugin.Menu;
                InitPluginMenu();
                Controls.Add(m_PluginMenu);
            });
		}
		/// <summary>
		/// Example: the panel is 800x600 and the plugin is 1000x400 with AutoScroll on. The plugin
		/// does not fit, so the width stays 1000, the height grows to 600 and the page scrolls only
		/// horizontally.
		/// </summary>
		private void UpdatePluginSize()
		{
			// Dock is cleared first because a filled control ignores explicit Width and Height.
			this.m_Plugin.PluginBase.Dock = DockStyle.None;
			if (!AutoScroll || ((this.m_Plugin.PluginBase.Width <= this.WorkAreaPanel.Width) && (this.m_Plugin.PluginBase.Height <= this.WorkAreaPanel.Height)))
			{
				this.m_Plugin.PluginBase.Dock = DockStyle.Fill;
				return;
			}
			if (m_Plugin.PluginBase.Width <= WorkAreaPanel.Width)
			{
				m_Plugin.PluginBase.Width = WorkAreaPanel.Width;
			}

			if (m_Plugin.PluginBase.Height <= WorkAreaPanel.Height)
			{
				m_Plugin.PluginBase.Height = WorkAreaPanel.Height;
			}

			// Positive offsets are pulled back to 0 so the plugin starts at the panel's corner;
			// negative offsets left by scrolling are kept.
			if (m_Plugin.PluginBase.Left > 0)
			{
				m_Plugin.PluginBase.Left = 0;
			}

			if (m_Plugin.PluginBase.Top > 0)
			{
				m_Plugin.PluginBase.Top = 0;
			}

		}


		void mnuSetAsStartup_Click(object sender, EventArgs e)
		{
			Config.StartupPluginName = m_Plugin.Name;
		}

		void mnuCloseAllButThis_Click(object sender, EventArgs e)
		{
			PluginList pl = MainForm.theRobView.Plugins;
			// Only loaded plugins other than this page's own plugin, compared by reference, are
			// closed or hidden.
			foreach (RobViewPluginBase plugin in pl)
				if (plugin.Loaded && plugin != m_Plugin)
				{
					plugin.CloseOrHide();
				}
		}

		void mnuClose_Click(object sender, EventArgs e)
		{
			m_Plugin.CloseOrHide();
		}

		void PluginPage_Enter(object sender, EventArgs e)
		{
			m_Plugin.Show(null);
			MainForm.theApp.SetCurrentNavigationHistory(m_Plugin);
		}

		void PluginPage_SizeChanged(object sender, EventArgs e)
		{
			UpdatePluginSize();
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.WorkAreaPanel = new System.Windows.Forms.Panel();
			this.ctxPageMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.mnuClose = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuCloseAllButThis = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuSeperator = new System.Windows.Forms.ToolStripSeparator();
			this.mnuSetAsStartup = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxPageMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// WorkAreaPanel
			// 
			this.WorkAreaPanel.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.WorkAreaPanel.AutoScroll = true;
			this.WorkAreaPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.WorkAreaPanel.Location = new System.Drawing.Point(0, 32);
			this.WorkAreaPanel.Name = "WorkAreaPanel";
			this.WorkAreaPanel.Size = new System.Drawing.Size(200, 100);
			this.WorkAreaPanel.TabIndex = 0;
			// 
			// ctxPageMenu
			// 
			this.ctxPageMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuClose,
            this.mnuCloseAllButThis,
            this.mnuSeperator,
            this.mnuSetAsStartup});
			this.ctxPageMenu.Name = "ctxPageMenu";
			this.ctxPageMenu.Size = new System.Drawing.Size(174, 76);
			this.ctxPageMenu.Opened += new System.EventHandler(this.ctxPageMenu_Opened);
			// 
			// mnuClose
			// 
			this.mnuClose.Name = "mnuClose";
			this.mnuClose.Size = new System.Drawing.Size(173, 22);
			this.mnuClose.Text = "Close";
			// 
			// mnuCloseAllButThis
			// 
			this.mnuCloseAllButThis.Name = "mnuCloseAllButThis";
			this.mnuCloseAllButThis.Size = new System.Drawing.Size(173, 22);
			this.mnuCloseAllButThis.Text = "Close All But This";
			// 
			// mnuSeperator
			// 
			this.mnuSeperator.Name = "mnuSeperator";
			this.mnuSeperator.Size = new System.Drawing.Size(170, 6);
			// 
			// mnuSetAsStartup
			// 
			this.mnuSetAsStartup.CheckOnClick = true;
			this.mnuSetAsStartup.Name = "mnuSetAsStartup";
			this.mnuSetAsStartup.Size = new System.Drawing.Size(173, 22);
			this.mnuSetAsStartup.Text = "Set as startup plugin";
			// 
			// PluginPage
			// 
			this.AutoScroll = true;
			this.ctxPageMenu.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// This runs at construction and after each menu change. AutoSize is off so that the fixed
		/// 32-pixel height holds, and layout is suspended so that all the style changes are applied
		/// in one pass.
		/// </summary>
		internal void InitPluginMenu()
		{
			if (m_PluginMenu != null)
			{
				this.SuspendLayout();
				m_PluginMenu.Font = new Font("Arial", 11.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
				m_PluginMenu.AutoSize = false;
				m_PluginMenu.Dock = DockStyle.Top;
				m_PluginMenu.GripStyle = ToolStripGripStyle.Hidden;
				m_PluginMenu.ImageScalingSize = new System.Drawing.Size(32, 32);
				m_PluginMenu.Height = 32;
				m_PluginMenu.BackColor = SystemColors.GradientActiveCaption;
				m_PluginMenu.Visible = true;
				m_PluginMenu.Renderer = new PluginMenuRenderer();
				this.ResumeLayout();
			}
		}
		internal void OnRightClickTab(Point pt)
		{
			// pt is in the coordinates of the parent control, the tab container.
			ctxPageMenu.Show(this.Parent, pt);
		}

		private void ctxPageMenu_Opened(object sender, EventArgs e)
		{
			// Both names are lower-cased for a case-insensitive match, and the check is refreshed
			// each time the menu opens because the startup setting can change elsewhere.
			if (Config.StartupPluginName.ToLower() == m_Plugin.Name.ToLower())
			{
				mnuSetAsStartup.Checked = true;
			}
			else
			{
				mnuSetAsStartup.Checked = false;
			}
		}

		protected override void WndProc(ref Message m)
		{
			// The three checks are independent, so one click can close several popups, and the
			// message is always passed on to base afterwards.
			if (m.Msg == WM_MOUSEACTIVATE && MainForm.theApp._startMenu.Visible == true)
			{
				MainForm.theApp.ShowStartMenu(false);
				MainForm.theApp.HideMainMenu();
			}

			if (m.Msg == WM_MOUSEACTIVATE && MainForm.theApp.SelectorControlVisible == true)
			{
				MainForm.theApp.HideMachineSelector();
				MainForm.theApp.HideMainMenu();
			}
			if (m.Msg == WM_MOUSEACTIVATE)
			{
				MainForm.theApp.TopBar.HideIconPopups();
			}
			base.WndProc(ref m);
		}
	}
}
