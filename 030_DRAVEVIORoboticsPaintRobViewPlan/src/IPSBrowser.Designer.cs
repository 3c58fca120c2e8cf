namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructure.GUI
{
    partial class IPSBrowser
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private DRAVEVIO.Robotics.Paint.RobView.GUILibrary.IPAddressControl.IPAddressControl txtIPEnd;
        private DRAVEVIO.Robotics.Paint.RobView.GUILibrary.IPAddressControl.IPAddressControl txtIPStart;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button btnAddIPS;
        private System.Windows.Forms.ListView lvIPS;
        private System.Windows.Forms.Button btnScanIPS;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ColumnHeader colIPAddress;
        private System.Windows.Forms.ColumnHeader colVersion;
        private System.Windows.Forms.RadioButton rbLocalHost;
        private System.Windows.Forms.RadioButton rbRangeIP;
        private System.Windows.Forms.RadioButton rbOneIP;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Panel pnlFill;
        private System.Windows.Forms.ColumnHeader colICProtocolVersion;
        private System.Windows.Forms.RadioButton rbOffLineInput;
        private DRAVEVIO.Robotics.Paint.RobView.GUILibrary.IPAddressControl.IPAddressControl ipOffLineInput;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IPSBrowser));
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.btnAddIPS = new System.Windows.Forms.Button();
            this.lvIPS = new System.Windows.Forms.ListView();
            this.colIPAddress = new System.Windows.Forms.ColumnHeader();
            this.colVersion = new System.Windows.Forms.ColumnHeader();
            this.colICProtocolVersion = new System.Windows.Forms.ColumnHeader();
            this.btnScanIPS = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.rbLocalHost = new System.Windows.Forms.RadioButton();
            this.rbRangeIP = new System.Windows.Forms.RadioButton();
            this.rbOneIP = new System.Windows.Forms.RadioButton();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.ipOffLineInput = new DRAVEVIO.Robotics.Paint.RobView.GUILibrary.IPAddressControl.IPAddressControl();
            this.rbOffLineInput = new System.Windows.Forms.RadioButton();
            this.txtIPEnd = new DRAVEVIO.Robotics.Paint.RobView.GUILibrary.IPAddressControl.IPAddressControl();
            this.txtIPStart = new DRAVEVIO.Robotics.Paint.RobView.GUILibrary.IPAddressControl.IPAddressControl();
            this.pnlFill = new System.Windows.Forms.Panel();
            this.pnlBottom.SuspendLayout();
            this.pnlFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(309, 25);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(54, 13);
            this.label5.TabIndex = 41;
            this.label5.Text = "Scan To :";
            this.label5.Visible = false;
            // 
            // label6
            // 
            this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(151, 25);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(64, 13);
            this.label6.TabIndex = 40;
            this.label6.Text = "Scan From :";
            // 
            // btnAddIPS
            // 
            this.btnAddIPS.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAddIPS.Location = new System.Drawing.Point(635, 112);
            this.btnAddIPS.Name = "btnAddIPS";
            this.btnAddIPS.Size = new System.Drawing.Size(141, 24);
            this.btnAddIPS.TabIndex = 39;
            this.btnAddIPS.Text = "Add Selected IPS";
            this.btnAddIPS.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // lvIPS
            // 
            this.lvIPS.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colIPAddress,
            this.colVersion,
            this.colICProtocolVersion});
            this.lvIPS.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvIPS.FullRowSelect = true;
            this.lvIPS.GridLines = true;
            this.lvIPS.Location = new System.Drawing.Point(0, 0);
            this.lvIPS.MultiSelect = false;
            this.lvIPS.Name = "lvIPS";
            this.lvIPS.Size = new System.Drawing.Size(874, 234);
            this.lvIPS.TabIndex = 38;
            this.lvIPS.UseCompatibleStateImageBehavior = false;
            this.lvIPS.View = System.Windows.Forms.View.Details;
            this.lvIPS.SelectedIndexChanged += new System.EventHandler(this.lvIPS_SelectedIndexChanged);
            this.lvIPS.DoubleClick += new System.EventHandler(this.lvIPS_DoubleClick);
            // 
            // colIPAddress
            // 
            this.colIPAddress.Name = "colIPAddress";
            this.colIPAddress.Text = "IP Address";
            this.colIPAddress.Width = 134;
            // 
            // colVersion
            // 
            this.colVersion.Name = "colVersion";
            this.colVersion.Text = "IPS Version";
            this.colVersion.Width = 186;
            // 
            // colICProtocolVersion
            // 
            this.colICProtocolVersion.Name = "colICProtocolVersion";
            this.colICProtocolVersion.Text = "IC Protocol Version";
            this.colICProtocolVersion.Width = 118;
            // 
            // btnScanIPS
            // 
            this.btnScanIPS.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnScanIPS.Location = new System.Drawing.Point(12, 17);
            this.btnScanIPS.Name = "btnScanIPS";
            this.btnScanIPS.Size = new System.Drawing.Size(127, 24);
            this.btnScanIPS.TabIndex = 37;
            this.btnScanIPS.Text = "Scan For IPS";
            this.btnScanIPS.Click += new System.EventHandler(this.btnScan_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(782, 112);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 24);
            this.btnCancel.TabIndex = 36;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // rbLocalHost
            // 
            this.rbLocalHost.AutoSize = true;
            this.rbLocalHost.Location = new System.Drawing.Point(12, 93);
            this.rbLocalHost.Name = "rbLocalHost";
            this.rbLocalHost.Size = new System.Drawing.Size(73, 17);
            this.rbLocalHost.TabIndex = 46;
            this.rbLocalHost.Text = "LocalHost";
            this.rbLocalHost.UseVisualStyleBackColor = true;
            this.rbLocalHost.CheckedChanged += new System.EventHandler(this.rbLocalHost_CheckedChanged);
            // 
            // rbRangeIP
            // 
            this.rbRangeIP.AutoSize = true;
            this.rbRangeIP.Location = new System.Drawing.Point(12, 70);
            this.rbRangeIP.Name = "rbRangeIP";
            this.rbRangeIP.Size = new System.Drawing.Size(93, 17);
            this.rbRangeIP.TabIndex = 45;
            this.rbRangeIP.Text = "Multiple nodes";
            this.rbRangeIP.UseVisualStyleBackColor = true;
            this.rbRangeIP.CheckedChanged += new System.EventHandler(this.rbRangeIP_CheckedChanged);
            // 
            // rbOneIP
            // 
            this.rbOneIP.AutoSize = true;
            this.rbOneIP.Checked = true;
            this.rbOneIP.Location = new System.Drawing.Point(12, 47);
            this.rbOneIP.Name = "rbOneIP";
            this.rbOneIP.Size = new System.Drawing.Size(81, 17);
            this.rbOneIP.TabIndex = 44;
            this.rbOneIP.TabStop = true;
            this.rbOneIP.Text = "Single node";
            this.rbOneIP.UseVisualStyleBackColor = true;
            this.rbOneIP.CheckedChanged += new System.EventHandler(this.rbOneIP_CheckedChanged);
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.ipOffLineInput);
            this.pnlBottom.Controls.Add(this.rbOffLineInput);
            this.pnlBottom.Controls.Add(this.btnScanIPS);
            this.pnlBottom.Controls.Add(this.rbLocalHost);
            this.pnlBottom.Controls.Add(this.btnCancel);
            this.pnlBottom.Controls.Add(this.rbRangeIP);
            this.pnlBottom.Controls.Add(this.btnAddIPS);
            this.pnlBottom.Controls.Add(this.rbOneIP);
            this.pnlBottom.Controls.Add(this.label6);
            this.pnlBottom.Controls.Add(this.txtIPEnd);
            this.pnlBottom.Controls.Add(this.label5);
            this.pnlBottom.Controls.Add(this.txtIPStart);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(0, 234);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(874, 144);
            this.pnlBottom.TabIndex = 47;
            // 
            // ipOffLineInput
            // 
            this.ipOffLineInput.AllowInternalTab = false;
            this.ipOffLineInput.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ipOffLineInput.AutoHeight = true;
            this.ipOffLineInput.BackColor = System.Drawing.SystemColors.Window;
            this.ipOffLineInput.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ipOffLineInput.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.ipOffLineInput.IPAddress = ((System.Net.IPAddress)(resources.GetObject("ipOffLineInput.IPAddress")));
            this.ipOffLineInput.Location = new System.Drawing.Point(154, 112);
            this.ipOffLineInput.MinimumSize = new System.Drawing.Size(87, 20);
            this.ipOffLineInput.Name = "ipOffLineInput";
            this.ipOffLineInput.ReadOnly = false;
            this.ipOffLineInput.Size = new System.Drawing.Size(87, 20);
            this.ipOffLineInput.TabIndex = 48;
            this.ipOffLineInput.Text = "...";
            this.ipOffLineInput.Visible = false;
            // 
            // rbOffLineInput
            // 
            this.rbOffLineInput.AutoSize = true;
            this.rbOffLineInput.Location = new System.Drawing.Point(12, 116);
            this.rbOffLineInput.Name = "rbOffLineInput";
            this.rbOffLineInput.Size = new System.Drawing.Size(86, 17);
            this.rbOffLineInput.TabIndex = 47;
            this.rbOffLineInput.Text = "OffLine Input";
            this.rbOffLineInput.UseVisualStyleBackColor = true;
            this.rbOffLineInput.CheckedChanged += new System.EventHandler(this.rbOffLineInput_CheckedChanged);
            // 
            // txtIPEnd
            // 
            this.txtIPEnd.AllowInternalTab = false;
            this.txtIPEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtIPEnd.AutoHeight = true;
            this.txtIPEnd.BackColor = System.Drawing.SystemColors.Window;
            this.txtIPEnd.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.txtIPEnd.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.txtIPEnd.IPAddress = ((System.Net.IPAddress)(resources.GetObject("txtIPEnd.IPAddress")));
            this.txtIPEnd.Location = new System.Drawing.Point(369, 21);
            this.txtIPEnd.MinimumSize = new System.Drawing.Size(87, 20);
            this.txtIPEnd.Name = "txtIPEnd";
            this.txtIPEnd.ReadOnly = false;
            this.txtIPEnd.Size = new System.Drawing.Size(87, 20);
            this.txtIPEnd.TabIndex = 43;
            this.txtIPEnd.Text = "...";
            this.txtIPEnd.Visible = false;
            // 
            // txtIPStart
            // 
            this.txtIPStart.AllowInternalTab = false;
            this.txtIPStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtIPStart.AutoHeight = true;
            this.txtIPStart.BackColor = System.Drawing.SystemColors.Window;
            this.txtIPStart.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.txtIPStart.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.txtIPStart.IPAddress = ((System.Net.IPAddress)(resources.GetObject("txtIPStart.IPAddress")));
            this.txtIPStart.Location = new System.Drawing.Point(221, 22);
            this.txtIPStart.MinimumSize = new System.Drawing.Size(87, 20);
            this.txtIPStart.Name = "txtIPStart";
            this.txtIPStart.ReadOnly = false;
            this.txtIPStart.Size = new System.Drawing.Size(87, 20);
            this.txtIPStart.TabIndex = 42;
            this.txtIPStart.Text = "...";
            this.txtIPStart.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtIPStart_KeyPress);
            // 
            // pnlFill
            // 
            this.pnlFill.Controls.Add(this.lvIPS);
            this.pnlFill.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFill.Location = new System.Drawing.Point(0, 0);
            this.pnlFill.Name = "pnlFill";
            this.pnlFill.Size = new System.Drawing.Size(874, 234);
            this.pnlFill.TabIndex = 48;
            // 
            // IPSBrowser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(874, 378);
            this.Controls.Add(this.pnlFill);
            this.Controls.Add(this.pnlBottom);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IPSBrowser";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "IPSBrowser";
            this.pnlBottom.ResumeLayout(false);
            this.pnlBottom.PerformLayout();
            this.pnlFill.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
