/*
 * Lays out and backs the X/Y scatter-plot control: a top panel with X, Y and Color signal pickers,
 * a "Connecting lines" checkbox, a Z min/max button and an update button, above a docked OxyPlot
 * view. The _start and _end fields hold the time range set by UpdateData and read when the data is
 * queried and drawn. Each combo entry is an Item pairing a signal's name with its id.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer
{
    using System;
    using System.Windows.Forms;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
    using OxyPlot;
    using OxyPlot.Axes;
    using OxyPlot.Series;
    using OxyPlot.WindowsForms;
    using System.ComponentModel;
    using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;
    using DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.GraphControl;

    /// <summary>
    /// XyPlotControl
    /// </summary>
    public partial class XyPlotControl : UserControl
    {
        /// <summary>
        /// Start of timespan
        /// </summary>
        private DateTime _start;
        /// <summary>
        /// End of timespan
        /// </summary>
        private DateTime _end;

        /// <summary>
        /// Initializes a new instance of the <see cref="XyPlotControl"/> class.
        /// </summary>
        public XyPlotControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs GetData directly on the UI thread, so the database query blocks the control until
        /// it returns; UpdateData starts the same call through Task.Run instead.
        /// </summary>
        private void btnUpdate_Click(object sender, EventArgs e)
        {            
            this.GetData();
        }

        /// <summary>
        /// Combo entry: ToString returns the name so the combo box shows it, and UpdateData
        /// restores earlier selections by matching signalName, not signalId.
        /// </summary>
        private class Item
        {
            public string signalName;
            public int signalId;
            public Item(string name, int value)
            {
                this.signalName = name;
                this.signalId = value;
            }

            public override string ToString()
            {
                return this.signalName;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.btnMinMax = new Button();
            this.label3 = new Label();
            this.label2 = new Label();
            this.label1 = new Label();
            this.btnUpdate = new Button();
            this.cmbColor = new ComboBox();
            this.cmbY = new ComboBox();
            this.cmbX = new ComboBox();
            this.plotView = new PlotView();
            this.chkHighlight = new CheckBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnMinMax);
            this.panel1.Controls.Add(this.chkHighlight);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.btnUpdate);
            this.panel1.Controls.Add(this.cmbColor);
            this.panel1.Controls.Add(this.cmbY);
            this.panel1.Controls.Add(this.cmbX);
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1011, 78);
            this.panel1.TabIndex = 0;
            // 
            // btnMinMax
            // 
            this.btnMinMax.Location = new System.Drawing.Point(607, 47);
            this.btnMinMax.Name = "btnMinMax";
            this.btnMinMax.Size = new System.Drawing.Size(75, 23);
            this.btnMinMax.TabIndex = 8;
            this.btnMinMax.Text = "Z - Min/Max";
            this.btnMinMax.UseVisualStyleBackColor = true;
            this.btnMinMax.Click += new System.EventHandler(this.btnMinMax_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(4, 44);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(31, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Color";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(477, 17);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(14, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Y";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(4, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(14, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "X";
            // 
            // btnUpdate
            // 
            this.btnUpdate.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
            this.btnUpdate.Location = new System.Drawing.Point(865, 47);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(131, 23);
            this.btnUpdate.TabIndex = 3;
            this.btnUpdate.Text = "Update Graph";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new EventHandler(this.btnUpdate_Click);
            // 
            // cmbColor
            // 
            this.cmbColor.FormattingEnabled = true;
            this.cmbColor.Location = new System.Drawing.Point(41, 41);
            this.cmbColor.Name = "cmbColor";
            this.cmbColor.Size = new System.Drawing.Size(423, 21);
            this.cmbColor.TabIndex = 2;
            // 
            // cmbY
            // 
            this.cmbY.FormattingEnabled = true;
            this.cmbY.Location = new System.Drawing.Point(497, 14);
            this.cmbY.Name = "cmbY";
            this.cmbY.Size = new System.Drawing.Size(499, 21);
            this.cmbY.TabIndex = 1;
            // 
            // cmbX
            // 
            this.cmbX.FormattingEnabled = true;
            this.cmbX.Location = new System.Drawing.Point(41, 14);
            this.cmbX.Name = "cmbX";
            this.cmbX.Size = new System.Drawing.Size(423, 21);
            this.cmbX.TabIndex = 0;
            // 
            // plotView
            // 
            this.plotView.Dock = DockStyle.Fill;
            this.plotView.Location = new System.Drawing.Point(0, 78);
            this.plotView.Name = "panel2";
            this.plotView.PanCursor = Cursors.Hand;
            this.plotView.Size = new System.Drawing.Size(1011, 439);
            this.plotView.TabIndex = 1;
            this.plotView.ZoomHorizontalCursor = Cursors.SizeWE;
            this.plotView.ZoomRectangleCursor = Cursors.SizeNWSE;
            this.plotView.ZoomVerticalCursor = Cursors.SizeNS;
            // 
            // chkHighlight
            // 
            this.chkHighlight.AutoSize = true;
            this.chkHighlight.Location = new System.Drawing.Point(497, 51);
            this.chkHighlight.Name = "chkHighlight";
            this.chkHighlight.Size = new System.Drawing.Size(104, 17);
            this.chkHighlight.TabIndex = 7;
            this.chkHighlight.Text = "Connecting lines";
            this.chkHighlight.UseVisualStyleBackColor = true;
            // 
            // XyPlotControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.plotView);
            this.Controls.Add(this.panel1);
            this.Name = "XyPlotControl";
            this.Size = new System.Drawing.Size(1011, 517);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }
        private IContainer components;
        private Panel panel1;
        private ComboBox cmbColor;
        private ComboBox cmbY;
        private ComboBox cmbX;
        private Button btnUpdate;
        /// <summary>
        /// Model is set to null when X or Y is unselected or has no values; btnMinMax_Click edits
        /// Axes[2] only when exactly three axes exist, which happens only when a color signal was
        /// drawn.
        /// </summary>
        private PlotView plotView;
        private Label label3;
        private Label label2;
        private Label label1;
        private Button btnMinMax;
        private CheckBox chkHighlight;


    }
}
