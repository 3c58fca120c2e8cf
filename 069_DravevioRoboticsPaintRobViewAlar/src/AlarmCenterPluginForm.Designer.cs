namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin
{
    partial class AlarmCenterPluginForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.btnHistory = new System.Windows.Forms.ToolStripButton();
            this.btnAlarmList = new System.Windows.Forms.ToolStripButton();
            this.btnExport = new System.Windows.Forms.ToolStripButton();
            this.btnReloadHistory = new System.Windows.Forms.ToolStripButton();
            this.lblOverview = new System.Windows.Forms.ToolStripLabel();
            this.lblHistory = new System.Windows.Forms.ToolStripLabel();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(695, 508);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = null;
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnHistory,
            this.btnAlarmList,
            this.lblHistory,
            this.lblOverview,
            this.btnExport,
            this.btnReloadHistory});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(695, 25);
            this.toolStrip.TabIndex = 1;
            this.toolStrip.Text = "toolStrip1";
            // 
            // btnHistory
            // 
            this.btnHistory.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnHistory.Image = global::Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Properties.Resources.history;
            this.btnHistory.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnHistory.Name = "btnHistory";
            this.btnHistory.Size = new System.Drawing.Size(100, 22);
            this.btnHistory.Text = "Alarm History";
            this.btnHistory.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.btnHistory.Click += new System.EventHandler(this.btnHistory_Click);
            // 
            // btnAlarmList
            // 
            this.btnAlarmList.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnAlarmList.Image = global::Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Properties.Resources.alarm;
            this.btnAlarmList.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAlarmList.Name = "btnAlarmList";
            this.btnAlarmList.Size = new System.Drawing.Size(97, 22);
            this.btnAlarmList.Text = "Alarm Center";
            this.btnAlarmList.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.btnAlarmList.Click += new System.EventHandler(this.btnAlarmList_Click);
            // 
            // btnExport
            // 
            this.btnExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnExport.Image = global::Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Properties.Resources.data_out;
            this.btnExport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(23, 22);
            this.btnExport.Text = "Export";
            this.btnExport.Visible = false;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // btnReloadHistory
            // 
            this.btnReloadHistory.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnReloadHistory.Image = global::Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Properties.Resources.data_refresh;
            this.btnReloadHistory.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnReloadHistory.Name = "btnReloadHistory";
            this.btnReloadHistory.Size = new System.Drawing.Size(23, 22);
            this.btnReloadHistory.Text = "Reload history";
            this.btnReloadHistory.Click += new System.EventHandler(this.btnReloadHistory_Click);
            // 
            // lblOverview
            // 
            this.lblOverview.Name = "lblOverview";
            this.lblOverview.Size = new System.Drawing.Size(59, 22);
            this.lblOverview.Text = "Overview:";
            // 
            // lblHistory
            // 
            this.lblHistory.Name = "lblHistory";
            this.lblHistory.Size = new System.Drawing.Size(48, 22);
            this.lblHistory.Text = "History:";
            this.lblHistory.Visible = false;
            // 
            // AlarmCenterPluginForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(695, 508);
            this.Controls.Add(this.elementHost1);
            this.Controls.Add(this.toolStrip);
            this.Name = "AlarmCenterPluginForm";
            this.Text = "AlarmCenterPluginForm";
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton btnHistory;
        private System.Windows.Forms.ToolStripButton btnAlarmList;
        private System.Windows.Forms.ToolStripButton btnExport;
        private System.Windows.Forms.ToolStripButton btnReloadHistory;
        private System.Windows.Forms.ToolStripLabel lblHistory;
        private System.Windows.Forms.ToolStripLabel lblOverview;
    }
}
