using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.JobQueueControl
{
	/// <summary>
	/// Shows a single status text. Status can be read and written from any thread.
	/// </summary>
	public class StatusControl : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblTextStatus;
		private System.Windows.Forms.Label lblStatus;

		public StatusControl()
		{
			InitializeComponent();
		}

		public string Status
		{
			get
			{
				return GetStatus();
			}
			set
			{
				SetStatus(value);
			}
		}

		private delegate string GetStatusDelegate();
		private string GetStatus()
		{
			// Invoke is synchronous, so a caller on another thread blocks until the UI thread
			// returns the text.
			if(lblStatus.InvokeRequired)
			{
				return (string)lblStatus.Invoke(new GetStatusDelegate(GetStatus));
			}
			return lblStatus.Text;
		}

		private delegate void SetStatusDelegate(string status);
		/// <summary>
		/// Calls from other threads are queued with BeginInvoke, so the text changes after this
		/// method returns.
		/// </summary>
		private void SetStatus(string status)
		{
			if(lblStatus.InvokeRequired)
			{
				lblStatus.BeginInvoke(new SetStatusDelegate(SetStatus), new object[] {status});
				return;
			}
			lblStatus.Text = status;
		}


		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			
			// The 1 pixel inset keeps the 1 pixel border pen inside the client area.
			Rectangle rectangle1 = new Rectangle(1, 1, this.Width-2, this.Height-2);

			DrawRoundedRectangle(e.Graphics, rectangle1, 20, new Pen(new SolidBrush(Color.DarkGray)));
		}

		/// <summary>
		/// d is the corner diameter, so d = 20 rounds each corner by 10 pixels. The final line
		/// closes the left edge up to r.Y + d/2.
		/// </summary>
		public void DrawRoundedRectangle(Graphics g, Rectangle r, int d, Pen p)
		{
			// Create a GraphicsPath object and add lines and arcs to it.
			GraphicsPath gp = new GraphicsPath();
			gp.AddArc(r.X, r.Y, d, d, 180, 90);												// Left top corner; "r.X + n" moves the left point to the right
			gp.AddArc(r.X + r.Width - d, r.Y, d, d, 270, 90);								// Right top corner
			gp.AddArc(r.X + r.Width - d, r.Y + r.Height - d, d, d, 0, 90);					// Right bottom corner
			gp.AddArc(r.X, r.Y + r.Height - d, d, d, 90, 90);								// Left bottom corner
			gp.AddLine(r.X, r.Y + r.Height - d, r.X, r.Y + (d / 2));			// Draw left line; "+ d/2" creates space between it and the left top corner
		
			g.DrawPath(p, gp);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblTextStatus = new System.Windows.Forms.Label();
			this.lblStatus = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblTextStatus
			// 
			this.lblTextStatus.AutoSize = true;
			this.lblTextStatus.Location = new System.Drawing.Point(3, 5);
			this.lblTextStatus.Name = "lblTextStatus";
			this.lblTextStatus.Size = new System.Drawing.Size(40, 13);
			this.lblTextStatus.TabIndex = 0;
			this.lblTextStatus.Text = "Status:";
			// 
			// lblStatus
			// 
			this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblStatus.Location = new System.Drawing.Point(50, 5);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(138, 23);
			this.lblStatus.TabIndex = 1;
			// 
			// StatusControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.lblTextStatus);
			this.Name = "StatusControl";
			this.Size = new System.Drawing.Size(191, 42);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
