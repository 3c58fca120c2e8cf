/*
 * Shows two integer counts, queue size and objects in queue, as text in right-anchored value
 * labels beside fixed captions, and draws a dark-gray rounded border around itself. The counts
 * live only in the label text: setters write the number as text and getters parse it back, so
 * DataBind is just both setters in turn.
 */
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.JobQueueControl
{
	public class QueueSizeViewControl : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblTxtQueueSize;
		private System.Windows.Forms.Label lblTxtObjectsInQueue;
		private System.Windows.Forms.Label lblQueueSize;
		private System.Windows.Forms.Label lblObjectsInQueue;

		public QueueSizeViewControl()
		{
			InitializeComponent();
		}

		public int QueueSize
		{
			get
			{
				// A label that was never set has no text, so the getter returns 0 until the first
				// assignment; after that the text always comes from int.ToString and parses back
				// to the same number.
				if(lblQueueSize.Text != null && lblQueueSize.Text != "")
					return int.Parse(lblQueueSize.Text);
				else
					return 0;
			}
			set
			{
				lblQueueSize.Text = value.ToString();
			}
		}

		public int ObjectsInQueue
		{
			get
			{
				if(lblObjectsInQueue.Text != null && lblObjectsInQueue.Text != "")
					return int.Parse(lblObjectsInQueue.Text);
				else
					return 0;
			}
			set
			{
				lblObjectsInQueue.Text = value.ToString();
			}
		}

		public void DataBind(int queueSize, int objectsInQueue)
		{
			QueueSize = queueSize;
			ObjectsInQueue = objectsInQueue;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			
			// Insetting by one pixel on each side keeps the one-pixel pen line inside the client
			// area; at the default 156x47 size the rectangle is (1,1,154,45).
			Rectangle rectangle1 = new Rectangle(1, 1, this.Width-2, this.Height-2);

			DrawRoundedRectangle(e.Graphics, rectangle1, 20, new Pen(new SolidBrush(Color.DarkGray)));
		}

		public void DrawRoundedRectangle(Graphics g, Rectangle r, int d, Pen p)
		{
			// Create a GraphicsPath object and add lines and arcs to it.
			GraphicsPath gp = new GraphicsPath();
			// Each AddArc continues the same open figure, so GDI+ joins every arc to the previous
			// one with a straight segment, which draws the top, right and bottom edges; with d =
			// 20 and r = (1,1,154,45) the right arcs start at x = 135 and the bottom arcs at y =
			// 26.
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
			this.lblTxtQueueSize = new System.Windows.Forms.Label();
			this.lblTxtObjectsInQueue = new System.Windows.Forms.Label();
			this.lblQueueSize = new System.Windows.Forms.Label();
			this.lblObjectsInQueue = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblTxtQueueSize
			// 
			this.lblTxtQueueSize.AutoSize = true;
			this.lblTxtQueueSize.Location = new System.Drawing.Point(12, 9);
			this.lblTxtQueueSize.Name = "lblTxtQueueSize";
			this.lblTxtQueueSize.Size = new System.Drawing.Size(65, 13);
			this.lblTxtQueueSize.TabIndex = 3;
			this.lblTxtQueueSize.Text = "Queue Size:";
			// 
			// lblTxtObjectsInQueue
			// 
			this.lblTxtObjectsInQueue.AutoSize = true;
			this.lblTxtObjectsInQueue.Location = new System.Drawing.Point(12, 25);
			this.lblTxtObjectsInQueue.Name = "lblTxtObjectsInQueue";
			this.lblTxtObjectsInQueue.Size = new System.Drawing.Size(93, 13);
			this.lblTxtObjectsInQueue.TabIndex = 2;
			this.lblTxtObjectsInQueue.Text = "Objects In Queue:";
			// 
			// lblQueueSize
			// 
			this.lblQueueSize.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.lblQueueSize.AutoSize = true;
			this.lblQueueSize.Location = new System.Drawing.Point(127, 9);
			this.lblQueueSize.Name = "lblQueueSize";
			this.lblQueueSize.Size = new System.Drawing.Size(0, 13);
			this.lblQueueSize.TabIndex = 5;
			// 
			// lblObjectsInQueue
			// 
			this.lblObjectsInQueue.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.lblObjectsInQueue.AutoSize = true;
			this.lblObjectsInQueue.Location = new System.Drawing.Point(127, 25);
			this.lblObjectsInQueue.Name = "lblObjectsInQueue";
			this.lblObjectsInQueue.Size = new System.Drawing.Size(0, 13);
			this.lblObjectsInQueue.TabIndex = 4;
			// 
			// QueueSizeViewControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lblTxtQueueSize);
			this.Controls.Add(this.lblTxtObjectsInQueue);
			this.Controls.Add(this.lblQueueSize);
			this.Controls.Add(this.lblObjectsInQueue);
			this.MinimumSize = new System.Drawing.Size(156, 47);
			this.Name = "QueueSizeViewControl";
			this.Size = new System.Drawing.Size(156, 47);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

	}
}
