/*
 * A transparent clickable region that paints nothing at runtime and draws a dashed outline only in
 * the designer. When clicked, it routes its Link string to the plugin system. A link starting with
 * "Plugin: " activates the named plugin. Any other non-empty link is passed as user data to the
 * currently active plugin. Failures are logged and not rethrown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.HotSpot
{
	[ToolboxBitmap(typeof(HotSpot), "hand_point.png"),
	ControlInfo("HotSpot", "Controls", "DRAVEVIO AS, Robotics")]
	public class HotSpot:ControlBase
	{
		private Pen m_Pen = new Pen(Color.Black, 1);
		private System.ComponentModel.IContainer components;
		private string m_Link = "";

		public HotSpot()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// The dash style makes the design-time outline stand out from ordinary borders.
			m_Pen.DashStyle = DashStyle.Dash;
		}

		public override void OnTranslation(string language)
		{
		}

		/// <summary>
		/// Left empty so no background is erased, which keeps whatever lies beneath the control
		/// visible.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (this.DesignMode){
				Rectangle rect = this.ClientRectangle;
				// Shrinks the rectangle one pixel on each side so the right and bottom edges stay
				// inside the client area, e.g. 60x49 becomes 58x47 at (1,1).
				rect.Inflate(-1, -1);
				e.Graphics.DrawRectangle(m_Pen, rect);
			}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams p = base.CreateParams;
				p.ExStyle = p.ExStyle | 0x20; // WS_EX_TRANSPARENT
				return p;
			}
		}

		#region Exposed Attributes / Design Time
		[TypeConverter(typeof(HotSpotLinkConverter)), DesignerVisible(true)]
		public string Link
		{
			get { return m_Link; }
			set { m_Link = value; }
		}
		#endregion

		//
		//OnClick - Activates the linked plugin, or passes the link to the active plugin
		private void HotSpot_Click(object sender, EventArgs e)
		{
			try
			{
				if (string.IsNullOrEmpty(m_Link))
				{
					return;
				}

				if (m_Link.StartsWith("Plugin: "))
				{
					// The prefix match is case-sensitive and includes the space, so "Plugin: X"
					// yields "X".
					string plugin = m_Link.Substring("Plugin: ".Length);
					API.Plugins.ActivatePlugin(plugin, null);
				}
				else
				{
					ActivationData data = new ActivationData();
					data.UserData = m_Link;

					API.Plugins.ActivatePlugin(API.Plugins.GetActivePlugin(), data);
				}
			}
			catch (Exception ex)
			{
				// Any exception from activation is swallowed after logging, so a click never
				// throws.
				PluginAPI.Logger.Internal.LogException(ex);
			}
		}

		#region Component Designer generated code
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// HotSpot
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Cursor = System.Windows.Forms.Cursors.Hand;
			this.DoubleBuffered = false;
			this.Name = "HotSpot";
			this.Size = new System.Drawing.Size(60, 49);
			this.Click += new System.EventHandler(HotSpot_Click);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
