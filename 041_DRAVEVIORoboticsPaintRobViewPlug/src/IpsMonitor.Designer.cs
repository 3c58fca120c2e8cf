namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsMonitor
{
    using System;
	using System.Windows.Forms;
	using DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsMonitor;
    using DRAVEVIO.Robotics.Paint.RobView.Controls;

    partial class IpsMonitor
    {
        internal static readonly String APPLICATOR = "A1";
        internal static readonly String FLUID = "A1Fluid";
        internal static readonly String PUMP = "A1Pump";
        internal static readonly String NEEDLE = "Needle";
        internal static readonly String ATOM = "A1Atom";
        internal static readonly String SHAPE = "A1Shape";
        internal static readonly String HV = "A1HV";
        internal static readonly String HV2 = "Mac5/A1HV";    //unsure why a second HV display address exists but it will be checked for

        private System.Windows.Forms.TabPage tabSignals;
        private System.Windows.Forms.TabPage tabStartLog;
        private System.Windows.Forms.TabControl tabControlIps;
        private System.Windows.Forms.TabPage tabTrend;
        private System.Windows.Forms.Panel panelDevices;
        private System.Windows.Forms.RadioButton rbHV;
        private System.Windows.Forms.RadioButton rbShape;
        private System.Windows.Forms.RadioButton rbAtom;
        private System.Windows.Forms.RadioButton rbFluid;
        private System.Windows.Forms.RadioButton rbApplicator;
        private System.Windows.Forms.RadioButton rbStartLog;
        private System.Windows.Forms.Panel panelServers;
        private System.Windows.Forms.Panel panel2;
        private DRAVEVIO.Robotics.Paint.RobView.Controls.DeviceParam deviceParamIps;
        private System.Windows.Forms.TabPage tabParam;
        private DRAVEVIO.Robotics.Paint.RobView.Controls.DeviceTrend deviceTrendIps;
        private DeviceSignal deviceSignalIps;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lbIPSVersion;
        private Label label1;

        delegate void LoadingScreenDelegate(bool show);

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IpsMonitor));
            this.tabControlIps = new System.Windows.Forms.TabControl();
            this.tabSignals = new System.Windows.Forms.TabPage();
            this.deviceSignalIps = new DRAVEVIO.Robotics.Paint.RobView.Controls.DeviceSignal();
            this.tabParam = new System.Windows.Forms.TabPage();
            this.deviceParamIps = new DRAVEVIO.Robotics.Paint.RobView.Controls.DeviceParam();
            this.tabTrend = new System.Windows.Forms.TabPage();
            this.deviceTrendIps = new DRAVEVIO.Robotics.Paint.RobView.Controls.DeviceTrend();
            this.tabStartLog = new System.Windows.Forms.TabPage();
            this.panelDevices = new System.Windows.Forms.Panel();
            this.rbHV = new System.Windows.Forms.RadioButton();
            this.rbShape = new System.Windows.Forms.RadioButton();
            this.rbAtom = new System.Windows.Forms.RadioButton();
            this.rbFluid = new System.Windows.Forms.RadioButton();
            this.rbApplicator = new System.Windows.Forms.RadioButton();
            this.rbStartLog = new System.Windows.Forms.RadioButton();
            this.panelServers = new System.Windows.Forms.Panel();
            this.lbIPSVersion = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.tabControlIps.SuspendLayout();
            this.tabSignals.SuspendLayout();
            this.tabParam.SuspendLayout();
            this.tabTrend.SuspendLayout();
            this.tabStartLog.SuspendLayout();
            this.panelDevices.SuspendLayout();
            this.panelServers.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControlIps
            // 
            this.tabControlIps.Controls.Add(this.tabSignals);
            this.tabControlIps.Controls.Add(this.tabParam);
            this.tabControlIps.Controls.Add(this.tabTrend);
            this.tabControlIps.Controls.Add(this.tabStartLog);
            this.tabControlIps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlIps.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControlIps.Location = new System.Drawing.Point(0, 0);
            this.tabControlIps.Multiline = true;
            this.tabControlIps.Name = "tabControlIps";
            this.tabControlIps.SelectedIndex = 0;
            this.tabControlIps.Size = new System.Drawing.Size(944, 611);
            this.tabControlIps.TabIndex = 0;
            this.tabControlIps.TabIndexChanged += new System.EventHandler(this.tabControlIps_TabIndexChanged);
            this.tabControlIps.SelectedIndexChanged += new System.EventHandler(this.tabControlIps_TabIndexChanged);
            // 
            // tabSignals
            // 
            this.tabSignals.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.tabSignals.Controls.Add(this.deviceSignalIps);
            this.tabSignals.Location = new System.Drawing.Point(4, 27);
            this.tabSignals.Name = "tabSignals";
            this.tabSignals.Padding = new System.Windows.Forms.Padding(3);
            this.tabSignals.Size = new System.Drawing.Size(936, 580);
            this.tabSignals.TabIndex = 0;
            this.tabSignals.Text = "Signals";
            this.tabSignals.UseVisualStyleBackColor = true;
            // 
            // deviceSignalIps
            // 
            this.deviceSignalIps.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.deviceSignalIps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deviceSignalIps.Location = new System.Drawing.Point(3, 3);
            this.deviceSignalIps.Margin = new System.Windows.Forms.Padding(0);
            this.deviceSignalIps.Name = "deviceSignalIps";
            this.deviceSignalIps.Size = new System.Drawing.Size(930, 574);
            this.deviceSignalIps.TabIndex = 0;
            // 
            // tabParam
            // 
            this.tabParam.Controls.Add(this.deviceParamIps);
            this.tabParam.Location = new System.Drawing.Point(4, 27);
            this.tabParam.Name = "tabParam";
            this.tabParam.Padding = new System.Windows.Forms.Padding(3);
            this.tabParam.Size = new System.Drawing.Size(936, 580);
            this.tabParam.TabIndex = 1;
            this.tabParam.Text = "Parameters";
            this.tabParam.UseVisualStyleBackColor = true;
            // 
            // deviceParamIps
            // 
            this.deviceParamIps.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.deviceParamIps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deviceParamIps.Location = new System.Drawing.Point(3, 3);
            this.deviceParamIps.Margin = new System.Windows.Forms.Padding(0);
            this.deviceParamIps.Name = "deviceParamIps";
            this.deviceParamIps.Size = new System.Drawing.Size(930, 574);
            this.deviceParamIps.TabIndex = 0;
            // 
            // tabTrend
            // 
            this.tabTrend.Controls.Add(this.deviceTrendIps);
            this.tabTrend.Location = new System.Drawing.Point(4, 27);
            this.tabTrend.Name = "tabTrend";
            this.tabTrend.Padding = new System.Windows.Forms.Padding(3);
            this.tabTrend.Size = new System.Drawing.Size(936, 580);
            this.tabTrend.TabIndex = 2;
            this.tabTrend.Text = "Trend";
            this.tabTrend.UseVisualStyleBackColor = true;
            // 
            // deviceTrendIps
            // 
            this.deviceTrendIps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deviceTrendIps.Location = new System.Drawing.Point(3, 3);
            this.deviceTrendIps.Margin = new System.Windows.Forms.Padding(0);
            this.deviceTrendIps.Name = "deviceTrendIps";
            this.deviceTrendIps.Size = new System.Drawing.Size(930, 574);
            this.deviceTrendIps.TabIndex = 0;
            // 
            // tabStartLog
            // 
            this.tabStartLog.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.tabStartLog.Location = new System.Drawing.Point(4, 27);
            this.tabStartLog.Name = "tabStartLog";
            this.tabStartLog.Padding = new System.Windows.Forms.Padding(3);
            this.tabStartLog.Size = new System.Drawing.Size(936, 580);
            this.tabStartLog.TabIndex = 3;
            this.tabStartLog.Text = "Start log";
            this.tabStartLog.UseVisualStyleBackColor = true;
            // 
            // panelDevices
            // 
            this.panelDevices.BackColor = System.Drawing.Color.Transparent;
            this.panelDevices.Controls.Add(this.rbHV);
            this.panelDevices.Controls.Add(this.rbShape);
            this.panelDevices.Controls.Add(this.rbAtom);
            this.panelDevices.Controls.Add(this.rbFluid);
            this.panelDevices.Controls.Add(this.rbApplicator);
            this.panelDevices.Controls.Add(this.rbStartLog);
            this.panelDevices.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelDevices.Location = new System.Drawing.Point(0, 133);
            this.panelDevices.Name = "panelDevices";
            this.panelDevices.Size = new System.Drawing.Size(183, 611);
            this.panelDevices.TabIndex = 2;
            // 
            // rbHV
            // 
            this.rbHV.Appearance = System.Windows.Forms.Appearance.Button;
            this.rbHV.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this.rbHV.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbHV.Location = new System.Drawing.Point(11, 247);
            this.rbHV.Name = "rbHV";
            this.rbHV.Size = new System.Drawing.Size(162, 55);
            this.rbHV.TabIndex = 4;
            this.rbHV.Text = "HV";
            this.rbHV.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rbHV.UseVisualStyleBackColor = true;
            this.rbHV.CheckedChanged += new System.EventHandler(this.rbHV_CheckedChanged);
            // 
            // rbShape
            // 
            this.rbShape.Appearance = System.Windows.Forms.Appearance.Button;
            this.rbShape.BackColor = System.Drawing.Color.Transparent;
            this.rbShape.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.rbShape.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this.rbShape.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbShape.Location = new System.Drawing.Point(11, 186);
            this.rbShape.Name = "rbShape";
            this.rbShape.Size = new System.Drawing.Size(162, 55);
            this.rbShape.TabIndex = 3;
            this.rbShape.Text = "SHAPE";
            this.rbShape.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rbShape.UseVisualStyleBackColor = false;
            this.rbShape.CheckedChanged += new System.EventHandler(this.rbShape_CheckedChanged);
            // 
            // rbAtom
            // 
            this.rbAtom.Appearance = System.Windows.Forms.Appearance.Button;
            this.rbAtom.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbAtom.Location = new System.Drawing.Point(11, 125);
            this.rbAtom.Name = "rbAtom";
            this.rbAtom.Size = new System.Drawing.Size(162, 55);
            this.rbAtom.TabIndex = 2;
            this.rbAtom.Text = "ATOM";
            this.rbAtom.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rbAtom.UseVisualStyleBackColor = true;
            this.rbAtom.CheckedChanged += new System.EventHandler(this.rbAtom_CheckedChanged);
            // 
            // rbFluid
            // 
            this.rbFluid.Appearance = System.Windows.Forms.Appearance.Button;
            this.rbFluid.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbFluid.Location = new System.Drawing.Point(11, 64);
            this.rbFluid.Name = "rbFluid";
            this.rbFluid.Size = new System.Drawing.Size(162, 55);
            this.rbFluid.TabIndex = 1;
            this.rbFluid.Text = "FLUID";
            this.rbFluid.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rbFluid.UseVisualStyleBackColor = true;
            this.rbFluid.CheckedChanged += new System.EventHandler(this.rbFluid_CheckedChanged);
            // 
            // rbApplicator
            // 
            this.rbApplicator.Appearance = System.Windows.Forms.Appearance.Button;
            this.rbApplicator.Checked = true;
            this.rbApplicator.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbApplicator.Location = new System.Drawing.Point(11, 3);
            this.rbApplicator.Name = "rbApplicator";
            this.rbApplicator.Size = new System.Drawing.Size(162, 55);
            this.rbApplicator.TabIndex = 0;
            this.rbApplicator.TabStop = true;
            this.rbApplicator.Text = "APPLICATOR";
            this.rbApplicator.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rbApplicator.UseVisualStyleBackColor = true;
            this.rbApplicator.CheckedChanged += new System.EventHandler(this.rbApplicator_CheckedChanged);
            // 
            // rbStartLog
            // 
            this.rbStartLog.Appearance = System.Windows.Forms.Appearance.Button;
            this.rbStartLog.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this.rbStartLog.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbStartLog.Location = new System.Drawing.Point(11, 308);
            this.rbStartLog.Name = "rbStartLog";
            this.rbStartLog.Size = new System.Drawing.Size(162, 55);
            this.rbStartLog.TabIndex = 4;
            this.rbStartLog.Text = "Start log";
            this.rbStartLog.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rbStartLog.UseVisualStyleBackColor = true;
            this.rbStartLog.CheckedChanged += new System.EventHandler(this.rbStartLog_CheckedChanged);
            // 
            // panelServers
            // 
            this.panelServers.BackColor = System.Drawing.Color.Transparent;
            this.panelServers.Controls.Add(this.label1);
            this.panelServers.Controls.Add(this.lbIPSVersion);
            this.panelServers.Controls.Add(this.pictureBox1);
            this.panelServers.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelServers.Location = new System.Drawing.Point(0, 0);
            this.panelServers.Name = "panelServers";
            this.panelServers.Size = new System.Drawing.Size(1127, 133);
            this.panelServers.TabIndex = 3;
            // 
            // lbIPSVersion
            // 
            this.lbIPSVersion.AutoSize = true;
            this.lbIPSVersion.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbIPSVersion.Location = new System.Drawing.Point(148, 98);
            this.lbIPSVersion.Name = "lbIPSVersion";
            this.lbIPSVersion.Size = new System.Drawing.Size(225, 22);
            this.lbIPSVersion.TabIndex = 5;
            this.lbIPSVersion.Text = "Not connected to any IPS";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.BackgroundImage")));
            this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(130, 110);
            this.pictureBox1.TabIndex = 31;
            this.pictureBox1.TabStop = false;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.tabControlIps);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(183, 133);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(944, 611);
            this.panel2.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(148, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(684, 18);
            this.label1.TabIndex = 32;
            this.label1.Text = "Realtime data monitoring and adjustment of IPS.\nAll changes will be lost when the" +
    " IPS is restarted.";
            // 
            // IpsMonitor
            // 
            this.AutoSize = true;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(1127, 744);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panelDevices);
            this.Controls.Add(this.panelServers);
            this.Name = "IpsMonitor";
            this.tabControlIps.ResumeLayout(false);
            this.tabSignals.ResumeLayout(false);
            this.tabParam.ResumeLayout(false);
            this.tabTrend.ResumeLayout(false);
            this.tabStartLog.ResumeLayout(false);
            this.panelDevices.ResumeLayout(false);
            this.panelServers.ResumeLayout(false);
            this.panelServers.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        
    }
}
