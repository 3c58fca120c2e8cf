namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogCommon
{
    partial class SideViewControl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SideViewControl));
            this.pnlFill = new System.Windows.Forms.FlowLayoutPanel();
            this.btnEventLog = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.btnReports = new System.Windows.Forms.Button();
            this.btnPareto = new System.Windows.Forms.Button();
            this.pnlFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlFill
            // 
            this.pnlFill.Controls.Add(this.btnEventLog);
            this.pnlFill.Controls.Add(this.btnReports);
            this.pnlFill.Controls.Add(this.btnPareto);
            this.pnlFill.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFill.Location = new System.Drawing.Point(0, 0);
            this.pnlFill.Name = "pnlFill";
            this.pnlFill.Size = new System.Drawing.Size(135, 408);
            this.pnlFill.TabIndex = 0;
            // 
            // btnEventLog
            // 
            this.btnEventLog.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnEventLog.ImageKey = "eventLog128.png";
            this.btnEventLog.ImageList = this.imageList1;
            this.btnEventLog.Location = new System.Drawing.Point(3, 3);
            this.btnEventLog.Name = "btnEventLog";
            this.btnEventLog.Size = new System.Drawing.Size(128, 128);
            this.btnEventLog.TabIndex = 0;
            this.btnEventLog.Text = "EventLog";
            this.btnEventLog.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnEventLog.UseVisualStyleBackColor = true;
            this.btnEventLog.Click += new System.EventHandler(this.btnEventLog_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Reports.png");
            this.imageList1.Images.SetKeyName(1, "column-chart.png");
            this.imageList1.Images.SetKeyName(2, "eventLog128.png");
            // 
            // btnReports
            // 
            this.btnReports.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.btnReports.ImageKey = "Reports.png";
            this.btnReports.ImageList = this.imageList1;
            this.btnReports.Location = new System.Drawing.Point(3, 137);
            this.btnReports.Name = "btnReports";
            this.btnReports.Size = new System.Drawing.Size(128, 128);
            this.btnReports.TabIndex = 1;
            this.btnReports.Text = "EventLog Reports";
            this.btnReports.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnReports.UseVisualStyleBackColor = true;
            this.btnReports.Click += new System.EventHandler(this.btnReports_Click);
            // 
            // btnPareto
            // 
            this.btnPareto.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.btnPareto.ImageKey = "column-chart.png";
            this.btnPareto.ImageList = this.imageList1;
            this.btnPareto.Location = new System.Drawing.Point(3, 271);
            this.btnPareto.Name = "btnPareto";
            this.btnPareto.Size = new System.Drawing.Size(128, 128);
            this.btnPareto.TabIndex = 2;
            this.btnPareto.Text = "Pareto";
            this.btnPareto.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnPareto.UseVisualStyleBackColor = true;
            this.btnPareto.Click += new System.EventHandler(this.btnPareto_Click);
            // 
            // SideViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.pnlFill);
            this.Name = "SideViewControl";
            this.Size = new System.Drawing.Size(135, 408);
            this.pnlFill.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel pnlFill;
        private System.Windows.Forms.Button btnEventLog;
        private System.Windows.Forms.Button btnReports;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Button btnPareto;
    }

}
