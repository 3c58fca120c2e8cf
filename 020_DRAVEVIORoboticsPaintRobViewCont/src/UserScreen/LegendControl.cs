/*
 * Hosts a trend Legend below a top panel that holds a Save button, for placing on a user screen.
 * Assigning RobViewTrendControl points the legend at that trend control's AnalogDocument, in place
 * of the document built in InitializeComponent. Save writes the legend's AnalogDocument into the
 * trend control's DeviceTrendSetup. OnInitControl refreshes the legend's background and resumes
 * its updating after the base initialisation.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Controls.Trend;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.UserScreen
{
	/// <summary>
	/// Legend control for a trend display.
	/// </summary>
	[ControlInfo("DRAVEVIO Trend Legend", "Technology Preview", "DRAVEVIO AS, Robotics")]
	[ToolboxBitmap(typeof (RobViewTrendControl), "oszillograph.png")]
	public class LegendControl : ControlBase
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private Legend legend;
		private Button btnSave;
		private RobViewTrendControl robViewTrendControl;
			
			
		private Panel panel1;

		public LegendControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// The panel holding Save is hidden from construction, so the button stays out of reach
			// unless panel1 is made visible again.
			panel1.Visible = false;
		}


		[DesignerVisible(true)]
		public RobViewTrendControl RobViewTrendControl
		{
			get { return robViewTrendControl; }
			set 
			{
				robViewTrendControl = value;
                // A non-null trend control must be assigned here before Save is used, since
                // btnSave_Click dereferences robViewTrendControl without a check.
                legend.AnalogDocument = robViewTrendControl.AnalogDocument;
			}
		}

		protected override void OnInitControl() 
		{
			base.OnInitControl();

			legend.UpdateBackground();
			legend.ResumeUpdate();
		}


		private void btnSave_Click(object sender, EventArgs e)
		{
			// The legend's current AnalogDocument, including any changes made in the legend,
			// becomes the update source for the device trend setup.
			robViewTrendControl.TrendSetup.DeviceTrendSetup.Update(legend.AnalogDocument);
		}
		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
			DRAVEVIO.Robotics.Paint.Controls.Trend.AnalogDocument analogDocument1 = new DRAVEVIO.Robotics.Paint.Controls.Trend.AnalogDocument();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LegendControl));
			DRAVEVIO.Robotics.Paint.Controls.Trend.DigitalDocument digitalDocument1 = new DRAVEVIO.Robotics.Paint.Controls.Trend.DigitalDocument();
			this.legend = new DRAVEVIO.Robotics.Paint.Controls.Trend.Legend();
			this.btnSave = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// legend
			// 
            analogDocument1.Parent = this.legend;
            analogDocument1.SignalFilter = ((System.Collections.Generic.List<string>)(resources.GetObject("analogDocument1.SignalFilter")));
            this.legend.AnalogDocument = analogDocument1;
			this.legend.BackColor = System.Drawing.Color.Bisque;
			this.legend.Background = System.Drawing.Color.Wheat;
			digitalDocument1.Parent = this.legend;
			digitalDocument1.SignalFilter = ((System.Collections.Generic.List<string>)(resources.GetObject("digitalDocument1.SignalFilter")));
            this.legend.DigitalDocument = digitalDocument1;
			this.legend.Dock = System.Windows.Forms.DockStyle.Fill;
			this.legend.Frequency = 200;
			this.legend.GradientBackground = System.Drawing.Color.White;
			this.legend.Location = new System.Drawing.Point(0, 31);
			this.legend.Name = "legend";
			this.legend.Size = new System.Drawing.Size(284, 498);
			this.legend.TabIndex = 0;
			// 
			// btnSave
			// 
			this.btnSave.AutoSize = true;
			this.btnSave.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.btnSave.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnSave.Location = new System.Drawing.Point(7, 4);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(42, 24);
			this.btnSave.TabIndex = 1;
			this.btnSave.Text = "Save";
			this.btnSave.UseVisualStyleBackColor = true;
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Bisque;
			this.panel1.Controls.Add(this.btnSave);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(284, 31);
			this.panel1.TabIndex = 2;
			// 
			// LegendControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.legend);
			this.Controls.Add(this.panel1);
			this.Name = "LegendControl";
			this.Size = new System.Drawing.Size(284, 529);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
}
}
