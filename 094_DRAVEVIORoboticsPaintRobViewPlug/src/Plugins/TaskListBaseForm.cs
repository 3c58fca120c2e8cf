/*
 * A borderless, topmost popup form with no taskbar entry that hides itself whenever it loses
 * activation and paints its background with a diagonal gradient. The gradient brush is cached and
 * rebuilt only when the client rectangle changes, so ordinary repaints reuse it.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class TaskListBaseForm : System.Windows.Forms.Form
	{
		private System.Drawing.Brush m_PluginBackGroundBrush;
		/// <summary>
		/// Client rectangle the cached brush was built for; it starts empty, so the first paint
		/// with a non-empty client area builds the brush.
		/// </summary>
		private Rectangle m_LastClientRect;

		// Required designer variable.
		private System.ComponentModel.IContainer components = null;

		public TaskListBaseForm()
		{
			// Required for Windows Form Designer support
			InitializeComponent();
		}

		/// <summary>
		/// Hides instead of closing, so the same form instance can be shown again.
		/// </summary>
		protected override void OnDeactivate(EventArgs e)
		{
			this.Hide();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// A zero-sized client area is skipped because a gradient brush cannot be built over an
			// empty rectangle.
			if (this.ClientRectangle.Width != 0 && this.ClientRectangle.Height != 0)
			{
				if (!this.ClientRectangle.Equals(m_LastClientRect))
				{
					if (m_PluginBackGroundBrush != null)
					{
						m_PluginBackGroundBrush.Dispose();
						m_PluginBackGroundBrush = null;
					}

					m_PluginBackGroundBrush = new System.Drawing.Drawing2D.LinearGradientBrush(this.ClientRectangle,
						System.Drawing.SystemColors.ControlLightLight, System.Drawing.SystemColors.ControlLight,
						System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal);

					m_LastClientRect = this.ClientRectangle;
				}
			}

			if (m_PluginBackGroundBrush != null)
			{
				// Only the clip area is filled, but the brush spans the whole client area, so
				// partial repaints keep the gradient continuous.
				e.Graphics.FillRectangle(m_PluginBackGroundBrush, e.ClipRectangle);
			}
			base.OnPaint(e);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// TaskListForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(100, 25);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TaskListForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "TaskListForm";
			this.TopMost = true;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
