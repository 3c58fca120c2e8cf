namespace DRAVEVIO.Robotics.Paint.RobView.Controls
{
    partial class DeviceTrend
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DRAVEVIO.Robotics.Paint.Controls.Trend.AnalogDocument analogDocument1 = new DRAVEVIO.Robotics.Paint.Controls.Trend.AnalogDocument();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceTrend));
            DRAVEVIO.Robotics.Paint.Controls.Trend.DigitalDocument digitalDocument1 = new DRAVEVIO.Robotics.Paint.Controls.Trend.DigitalDocument();
            DRAVEVIO.Robotics.Paint.Controls.Trend.AnalogDocument analogDocument2 = new DRAVEVIO.Robotics.Paint.Controls.Trend.AnalogDocument();
            this.legendIps = new DRAVEVIO.Robotics.Paint.Controls.Trend.Legend();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuFilter = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSave = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLoad = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLine1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuReset = new System.Windows.Forms.ToolStripMenuItem();
            this.bottomPanel = new System.Windows.Forms.Panel();
            this.btnLoading = new System.Windows.Forms.Button();
            this.btnStart = new System.Windows.Forms.Button();
            this.lblLogging = new System.Windows.Forms.Label();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.analogGraph = new DRAVEVIO.Robotics.Paint.Controls.Trend.AnalogGraph();
            this.dToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLog = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuStartNew = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLoadLog = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenu.SuspendLayout();
            this.bottomPanel.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // legendIps
            // 
            analogDocument1.Parent = this.legendIps;
            analogDocument1.SignalFilter = ((System.Collections.Generic.List<string>)(resources.GetObject("analogDocument1.SignalFilter")));
            this.legendIps.AnalogDocument = analogDocument1;
            this.legendIps.BackColor = System.Drawing.Color.Bisque;
            this.legendIps.Background = System.Drawing.Color.Wheat;
            this.legendIps.ContextMenuStrip = this.contextMenu;
            digitalDocument1.Parent = this.legendIps;
            digitalDocument1.SignalFilter = ((System.Collections.Generic.List<string>)(resources.GetObject("digitalDocument1.SignalFilter")));
            this.legendIps.DigitalDocument = digitalDocument1;
            this.legendIps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.legendIps.Frequency = 100;
            this.legendIps.GradientBackground = System.Drawing.Color.White;
            this.legendIps.Location = new System.Drawing.Point(0, 0);
            this.legendIps.Name = "legendIps";
            this.legendIps.Size = new System.Drawing.Size(273, 436);
            this.legendIps.TabIndex = 0;
            this.legendIps.Text = "legend1";
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFilter});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.contextMenu.ShowItemToolTips = false;
            this.contextMenu.Size = new System.Drawing.Size(99, 26);
            // 
            // mnuFilter
            // 
            this.mnuFilter.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuSave,
            this.mnuLoad,
            this.mnuLine1,
            this.mnuReset});
            this.mnuFilter.Name = "mnuFilter";
            this.mnuFilter.Size = new System.Drawing.Size(98, 22);
            this.mnuFilter.Text = "Filter";
            // 
            // mnuSave
            // 
            this.mnuSave.Image = ((System.Drawing.Image)(resources.GetObject("mnuSave.Image")));
            this.mnuSave.ImageTransparentColor = System.Drawing.Color.Black;
            this.mnuSave.Name = "mnuSave";
            this.mnuSave.Size = new System.Drawing.Size(102, 22);
            this.mnuSave.Text = "Save";
            this.mnuSave.Click += new System.EventHandler(this.mnuSave_Click);
            // 
            // mnuLoad
            // 
            this.mnuLoad.Image = ((System.Drawing.Image)(resources.GetObject("mnuLoad.Image")));
            this.mnuLoad.ImageTransparentColor = System.Drawing.Color.Black;
            this.mnuLoad.Name = "mnuLoad";
            this.mnuLoad.Size = new System.Drawing.Size(102, 22);
            this.mnuLoad.Text = "Load";
            this.mnuLoad.Click += new System.EventHandler(this.mnuLoad_Click);
            // 
            // mnuLine1
            // 
            this.mnuLine1.Name = "mnuLine1";
            this.mnuLine1.Size = new System.Drawing.Size(99, 6);
            // 
            // mnuReset
            // 
            this.mnuReset.Image = ((System.Drawing.Image)(resources.GetObject("mnuReset.Image")));
            this.mnuReset.ImageTransparentColor = System.Drawing.Color.Black;
            this.mnuReset.Name = "mnuReset";
            this.mnuReset.Size = new System.Drawing.Size(102, 22);
            this.mnuReset.Text = "Reset";
            this.mnuReset.Click += new System.EventHandler(this.mnuReset_Click);
            // 
            // bottomPanel
            // 
            this.bottomPanel.Controls.Add(this.btnLoading);
            this.bottomPanel.Controls.Add(this.btnStart);
            this.bottomPanel.Controls.Add(this.lblLogging);
            this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomPanel.Location = new System.Drawing.Point(0, 436);
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Size = new System.Drawing.Size(273, 31);
            this.bottomPanel.TabIndex = 0;
            this.bottomPanel.Visible = false;
            // 
            // btnLoading
            // 
            this.btnLoading.Location = new System.Drawing.Point(166, 3);
            this.btnLoading.Name = "btnLoading";
            this.btnLoading.Size = new System.Drawing.Size(75, 23);
            this.btnLoading.TabIndex = 3;
            this.btnLoading.Text = "Load";
            this.btnLoading.UseVisualStyleBackColor = true;
            this.btnLoading.Click += new System.EventHandler(this.mnuLoadLog_Click);
            // 
            // btnStart
            // 
            this.btnStart.Location = new System.Drawing.Point(89, 3);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(75, 23);
            this.btnStart.TabIndex = 1;
            this.btnStart.Text = "Save";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.mnuStartNew_Click);
            // 
            // lblLogging
            // 
            this.lblLogging.AutoSize = true;
            this.lblLogging.Location = new System.Drawing.Point(3, 8);
            this.lblLogging.Name = "lblLogging";
            this.lblLogging.Size = new System.Drawing.Size(85, 13);
            this.lblLogging.TabIndex = 2;
            this.lblLogging.Text = "Logging controls";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.AutoScroll = true;
            this.splitContainer1.Panel1.Controls.Add(this.legendIps);
            this.splitContainer1.Panel1.Controls.Add(this.bottomPanel);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.analogGraph);
            this.splitContainer1.Size = new System.Drawing.Size(821, 467);
            this.splitContainer1.SplitterDistance = 273;
            this.splitContainer1.TabIndex = 3;
            // 
            // analogGraph
            // 
            analogDocument2.Parent = null;
            analogDocument2.SignalFilter = ((System.Collections.Generic.List<string>)(resources.GetObject("analogDocument2.SignalFilter")));
            this.analogGraph.AnalogDocument = analogDocument2;
            this.analogGraph.BackColor = System.Drawing.Color.Bisque;
            this.analogGraph.Dock = System.Windows.Forms.DockStyle.Fill;
            this.analogGraph.Frequency = 50;
            this.analogGraph.GridLinesX = 10;
            this.analogGraph.GridLinesY = 5;
            this.analogGraph.Location = new System.Drawing.Point(0, 0);
            this.analogGraph.Name = "analogGraph";
            this.analogGraph.PlayMode = 0;
            this.analogGraph.Size = new System.Drawing.Size(544, 467);
            this.analogGraph.TabIndex = 1;
            this.analogGraph.Text = "analogGraph1";
            this.analogGraph.TrendTime = 10;
            // 
            // dToolStripMenuItem
            // 
            this.dToolStripMenuItem.Name = "dToolStripMenuItem";
            this.dToolStripMenuItem.Size = new System.Drawing.Size(32, 19);
            // 
            // mnuLog
            // 
            this.mnuLog.Name = "mnuLog";
            this.mnuLog.Size = new System.Drawing.Size(32, 19);
            // 
            // mnuStartNew
            // 
            this.mnuStartNew.Image = ((System.Drawing.Image)(resources.GetObject("mnuStartNew.Image")));
            this.mnuStartNew.ImageTransparentColor = System.Drawing.Color.Black;
            this.mnuStartNew.Name = "mnuStartNew";
            this.mnuStartNew.Size = new System.Drawing.Size(152, 22);
            this.mnuStartNew.Text = "Start new";
            this.mnuStartNew.Click += new System.EventHandler(this.mnuStartNew_Click);
            // 
            // mnuLoadLog
            // 
            this.mnuLoadLog.Image = ((System.Drawing.Image)(resources.GetObject("mnuLoadLog.Image")));
            this.mnuLoadLog.ImageTransparentColor = System.Drawing.Color.Black;
            this.mnuLoadLog.Name = "mnuLoadLog";
            this.mnuLoadLog.Size = new System.Drawing.Size(152, 22);
            this.mnuLoadLog.Text = "Load";
            this.mnuLoadLog.Click += new System.EventHandler(this.mnuLoadLog_Click);
            // 
            // DeviceTrend
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "DeviceTrend";
            this.Size = new System.Drawing.Size(821, 467);
            this.contextMenu.ResumeLayout(false);
            this.bottomPanel.ResumeLayout(false);
            this.bottomPanel.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel bottomPanel;
        private DRAVEVIO.Robotics.Paint.Controls.Trend.Legend legendIps;
        private DRAVEVIO.Robotics.Paint.Controls.Trend.AnalogGraph analogGraph;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.ToolStripMenuItem mnuSave;
        private System.Windows.Forms.ToolStripMenuItem mnuLoad;
        private System.Windows.Forms.ToolStripMenuItem mnuReset;
        private System.Windows.Forms.ToolStripSeparator mnuLine1;
        private System.Windows.Forms.ToolStripMenuItem mnuFilter;
        private System.Windows.Forms.ToolStripMenuItem dToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mnuLog;
        private System.Windows.Forms.ToolStripMenuItem mnuStartNew;
        private System.Windows.Forms.ToolStripMenuItem mnuLoadLog;
        private System.Windows.Forms.Label lblLogging;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.Button btnLoading;
    }
}
