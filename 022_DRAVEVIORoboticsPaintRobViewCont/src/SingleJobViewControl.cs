/*
 * Shows the program, material and option of one job in value labels under bold captions, with a
 * title label exposed through Text, and draws a dark-gray rounded border. Every update, from the
 * properties, DataBind or the three paint-event handlers, goes through UpdateControls, which moves
 * to the UI thread, writes the non-null values and, when flashing is on, resets that field's
 * LabelTextTransform and starts the timer. Each timer tick steps all three transforms and copies
 * their color and font onto the labels until all report done. Resizing recomputes label widths and
 * positions from the control width.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.JobQueueControl
{
	public class SingleJobViewControl : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblTextProgram;
		private System.Windows.Forms.Label lblTextMaterial;
		private System.Windows.Forms.Label lblTextOption;
		private System.Windows.Forms.Label lblProgram;
		private System.Windows.Forms.Label lblMaterial;
		private System.Windows.Forms.Label lblOptions;
		private System.Windows.Forms.Label lblJobPlace;
        /// <summary>
        /// One transform per value label, each built in the constructor from m_flashColor toward
        /// black; UpdateControls resets them and timer_Tick reads their color and font.
        /// </summary>
        private LabelTextTransform m_colorTransformProgram;
        private LabelTextTransform m_colorTransformMaterial;
        private LabelTextTransform m_colorTransformOptions;
		/// <summary>
		/// Ticks every 200 ms as set in InitializeComponent; UpdateControls starts it and
		/// timer_Tick stops it once every transform has finished.
		/// </summary>
		private System.Windows.Forms.Timer timer;

		private bool m_flashOnUpdate = true;
		public bool FlashOnUpdate
		{
			get
			{
				return m_flashOnUpdate;
			}
			set
			{
				m_flashOnUpdate = value;
			}
		}

		private System.Drawing.Color m_flashColor = Color.Firebrick;
		public System.Drawing.Color FlashColor
		{
			get
			{
				return m_flashColor;
			}
			set
			{
				m_flashColor = value;
			}
		}

		public SingleJobViewControl()
		{
			InitializeComponent();
			
			m_colorTransformProgram = new LabelTextTransform(m_flashColor, Color.Black, 20);
			m_colorTransformMaterial = new LabelTextTransform(m_flashColor, Color.Black, 20);
			m_colorTransformOptions = new LabelTextTransform(m_flashColor, Color.Black, 20);
		}

		/// <summary>
		/// Redirected to the title label, so Text reads and sets its caption, for example "Current
		/// Job", instead of the control's own text.
		/// </summary>
		public override string Text
		{
			get
			{
				return lblJobPlace.Text;
			}
			set
			{
				lblJobPlace.Text = value;
			}
		}

		public string ProgramName
		{
			get
			{
				return lblProgram.Text;
			}
			// Passing null for the other two fields tells UpdateControls to leave them alone; an
			// empty string is not null, so it clears this label and still flashes it.
			set
			{
				UpdateControls(value, null, null);
			}
		}

		public string MaterialName
		{
			get
			{
				return lblMaterial.Text;
			}
			set
			{
				UpdateControls(null, value, null);
			}
		}

		public string Options
		{
			get
			{
				return lblOptions.Text;
			}
			set
			{
				UpdateControls(null, null, value);
			}
		}

		public void DataBind(string programName, string materialName, string options)
		{
			UpdateControls(programName, materialName, options);
		}

		private delegate void UpdateControlsDelegate(string programName, string materialName, string options);

		/// <summary>
		/// Off the UI thread it queues itself on the label's thread with BeginInvoke and returns at
		/// once, so the labels change later and the caller never waits. On the UI thread each
		/// non-null argument resets its own transform (when flashing is on) and replaces its label
		/// text; starting a timer that already runs just leaves it running.
		/// </summary>
		private void UpdateControls(string programName, string materialName, string options)
		{
			if (lblProgram.InvokeRequired)
			{
				lblProgram.BeginInvoke(new UpdateControlsDelegate(UpdateControls), new object[] {programName, materialName, options});
				return;
			}

			if(m_flashOnUpdate)
			{
				if(programName != null)
				{
					m_colorTransformProgram.Reset();
					timer.Start();
				}
				if(materialName != null)
				{
					m_colorTransformMaterial.Reset();
					timer.Start();
				}
				if(options != null)
				{
					m_colorTransformOptions.Reset();
					timer.Start();
				}
			}
			if(programName != null)
				lblProgram.Text = programName;
			if(materialName != null)
				lblMaterial.Text = materialName;
			if(options != null)
				lblOptions.Text = options;
		}

		/// <summary>
		/// Fits a material-changed event; a null material becomes an empty string, which still
		/// counts as an update and flashes the label. Any exception is logged here instead of
		/// reaching the event source.
		/// </summary>
		public void Paint_MaterialChanged(object sender, IMaterial value)
		{
			try
			{
				if(value != null)
					MaterialName = value.ToString();
				else
					MaterialName = "";
			}
			catch(Exception ex)
			{
				DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogMessage(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity.Error, "JobQueueControl", "NexMaterialChanged::"+ex.ToString(), null);
			}
		}

		public void Paint_ProgramChanged(object sender, IProgram value)
		{
			try
			{
				if(value != null)
					ProgramName = value.ToString();
				else
					ProgramName = "";
			}
			catch(Exception ex)
			{
				DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogMessage(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity.Error, "JobQueueControl", "NexMaterialChanged::"+ex.ToString(), null);
			}

		}

		/// <summary>
		/// The option arrives as an int and is shown as its decimal text, so even the same value
		/// sets a non-null string and restarts the flash.
		/// </summary>
		public void Paint_OptionChanged(object sender, int value)
		{
			try
			{
				Options = value.ToString();
			}
			catch(Exception ex)
			{
				DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogMessage(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity.Error, "JobQueueControl", "NexMaterialChanged::"+ex.ToString(), null);
			}

		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			
			Rectangle rectangle1 = new Rectangle(1, 1, this.Width-2, this.Height-2);

			DrawRoundedRectangle(e.Graphics, rectangle1, 20, new Pen(new SolidBrush(Color.DarkGray)));
		}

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

		private void timer_Tick(object sender, System.EventArgs e)
		{
			// Transform returns true while that transform still has work, so ANDing the negations
			// stays true only when all three are finished, and only then does the timer stop.
			// Every tick also reassigns color and font on all three labels, including ones not
			// reset.
			bool transformsDone = true;	// keep track of whether all transform are done

			if(m_colorTransformMaterial != null)
			{
				transformsDone &= !m_colorTransformMaterial.Transform();
				lblMaterial.ForeColor = m_colorTransformMaterial.GetColor();
				lblMaterial.Font = m_colorTransformMaterial.GetFont(lblMaterial.Font);
			}
			if(m_colorTransformOptions != null)
			{
				transformsDone &= !m_colorTransformOptions.Transform();
				lblOptions.ForeColor = m_colorTransformOptions.GetColor();
				lblOptions.Font = m_colorTransformOptions.GetFont(lblOptions.Font);
			}
			if(m_colorTransformProgram != null)
			{
				transformsDone &= !m_colorTransformProgram.Transform();
				lblProgram.ForeColor = m_colorTransformProgram.GetColor();
				lblProgram.Font = m_colorTransformProgram.GetFont(lblProgram.Font);
			}
			if(transformsDone)
				timer.Stop();
		}

		private void SingleJobViewControl_Resize(object sender, System.EventArgs e)
		{
			// Example at the default width 569: viewWidth = 569 - 72 - 12 = 485, wProgram =
			// (int)184.3 = 184, wOptions = (int)63.05 = 63; with lblProgram.Left at 84 the
			// material column starts at 84 + 184 + 7 = 275 and the option column at 275 + 184 + 7
			// = 466.
			int viewWidth = this.Width - 2*36 - 12;	// each jobs info area stretches out over the width minus space for two job numbers (36 wide) and total space needed for job spacing
			int wProgram = (int)(viewWidth * 0.38);	// program width is around 38% of available width
			int wOptions = (int)(viewWidth * 0.13);	// options width is around 13% of available width
			lblProgram.Width = wProgram;			// set the width of the program label
			// Captions and value labels of a column share the same Left so each caption stays
			// above its value; the 7-pixel gap separates columns.
			lblTextMaterial.Left = lblProgram.Left + lblProgram.Width + 7;	// move other text labels accordingly
			lblMaterial.Left = lblProgram.Left + lblProgram.Width + 7;
			lblMaterial.Width = wProgram;			// set the width of the material label
			lblOptions.Left = lblMaterial.Left + lblMaterial.Width + 7;	// move other text labels accordingly
			lblTextOption.Left = lblMaterial.Left + lblMaterial.Width + 7;
			lblOptions.Width = wOptions;			// set the width of the options label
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
			this.components = new System.ComponentModel.Container();
			this.lblJobPlace = new System.Windows.Forms.Label();
			this.lblOptions = new System.Windows.Forms.Label();
			this.lblMaterial = new System.Windows.Forms.Label();
			this.lblProgram = new System.Windows.Forms.Label();
			this.lblTextOption = new System.Windows.Forms.Label();
			this.lblTextMaterial = new System.Windows.Forms.Label();
			this.lblTextProgram = new System.Windows.Forms.Label();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// lblJobPlace
			// 
			this.lblJobPlace.AutoSize = true;
			this.lblJobPlace.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblJobPlace.Location = new System.Drawing.Point(4, 4);
			this.lblJobPlace.MaximumSize = new System.Drawing.Size(1000, 56);
			this.lblJobPlace.Name = "lblJobPlace";
			this.lblJobPlace.Size = new System.Drawing.Size(81, 15);
			this.lblJobPlace.TabIndex = 13;
			this.lblJobPlace.Text = "Current Job";
			// 
			// lblOptions
			// 
			this.lblOptions.Location = new System.Drawing.Point(487, 27);
			this.lblOptions.Name = "lblOptions";
			this.lblOptions.Size = new System.Drawing.Size(66, 16);
			this.lblOptions.TabIndex = 12;
			// 
			// lblMaterial
			// 
			this.lblMaterial.Location = new System.Drawing.Point(279, 27);
			this.lblMaterial.Name = "lblMaterial";
			this.lblMaterial.Size = new System.Drawing.Size(188, 13);
			this.lblMaterial.TabIndex = 11;
			// 
			// lblProgram
			// 
			this.lblProgram.Location = new System.Drawing.Point(84, 27);
			this.lblProgram.Name = "lblProgram";
			this.lblProgram.Size = new System.Drawing.Size(188, 13);
			this.lblProgram.TabIndex = 10;
			// 
			// lblTextOption
			// 
			this.lblTextOption.AutoSize = true;
			this.lblTextOption.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTextOption.Location = new System.Drawing.Point(487, 10);
			this.lblTextOption.Name = "lblTextOption";
			this.lblTextOption.Size = new System.Drawing.Size(49, 15);
			this.lblTextOption.TabIndex = 9;
			this.lblTextOption.Text = "Option";
			// 
			// lblTextMaterial
			// 
			this.lblTextMaterial.AutoSize = true;
			this.lblTextMaterial.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTextMaterial.Location = new System.Drawing.Point(279, 10);
			this.lblTextMaterial.Name = "lblTextMaterial";
			this.lblTextMaterial.Size = new System.Drawing.Size(60, 15);
			this.lblTextMaterial.TabIndex = 8;
			this.lblTextMaterial.Text = "Material";
			// 
			// lblTextProgram
			// 
			this.lblTextProgram.AutoSize = true;
			this.lblTextProgram.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTextProgram.Location = new System.Drawing.Point(84, 10);
			this.lblTextProgram.Name = "lblTextProgram";
			this.lblTextProgram.Size = new System.Drawing.Size(62, 15);
			this.lblTextProgram.TabIndex = 7;
			this.lblTextProgram.Text = "Program";
			// 
			// timer
			// 
			this.timer.Interval = 200;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// SingleJobViewControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lblTextOption);
			this.Controls.Add(this.lblTextProgram);
			this.Controls.Add(this.lblJobPlace);
			this.Controls.Add(this.lblOptions);
			this.Controls.Add(this.lblMaterial);
			this.Controls.Add(this.lblProgram);
			this.Controls.Add(this.lblTextMaterial);
			this.MaximumSize = new System.Drawing.Size(1000, 56);
			this.MinimumSize = new System.Drawing.Size(324, 47);
			this.Name = "SingleJobViewControl";
			this.Size = new System.Drawing.Size(569, 47);
			this.Resize += new System.EventHandler(this.SingleJobViewControl_Resize);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

	}
}
