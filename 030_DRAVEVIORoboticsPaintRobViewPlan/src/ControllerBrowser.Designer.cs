namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructure.GUI
{
    public partial class ControllerBrowser
    {
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button btnScan;
        private System.Windows.Forms.ListView lvControllers;
        private System.Windows.Forms.ColumnHeader columnHeader29;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader28;
        private System.Windows.Forms.ColumnHeader columnHeader27;
        private System.Windows.Forms.Button btnAdd;
        private System.ComponentModel.Container components = null;
        private DRAVEVIO.Robotics.Paint.RobView.GUILibrary.IPAddressControl.IPAddressControl txtIPEnd;
        private DRAVEVIO.Robotics.Paint.RobView.GUILibrary.IPAddressControl.IPAddressControl txtIPStart;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.RadioButton rbLocalHost;
        private System.Windows.Forms.RadioButton rbRangeIP;
        private System.Windows.Forms.RadioButton rbOneIP;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Panel pnlFill;
        private System.Windows.Forms.ColumnHeader colVersion;
        private DRAVEVIO.Robotics.Paint.RobView.GUILibrary.IPAddressControl.IPAddressControl ipOffLineInput;
        private System.Windows.Forms.RadioButton rbOffLineInput;
        private System.Windows.Forms.ComboBox cbRobotControllerTypes;
        private System.Windows.Forms.RadioButton rbNetScanner;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControllerBrowser));
            this.button1 = new System.Windows.Forms.Button();
            this.btnScan = new System.Windows.Forms.Button();
            this.lvControllers = new System.Windows.Forms.ListView();
            this.columnHeader29 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader27 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader28 = new System.Windows.Forms.ColumnHeader();
            this.colVersion = new System.Windows.Forms.ColumnHeader();
            this.btnAdd = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.rbLocalHost = new System.Windows.Forms.RadioButton();
            this.rbRangeIP = new System.Windows.Forms.RadioButton();
            this.rbOneIP = new System.Windows.Forms.RadioButton();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.rbNetScanner = new System.Windows.Forms.RadioButton();
            this.cbRobotControllerTypes = new System.Windows.Forms.ComboBox();
            this.rbOffLineInput = new System.Windows.Forms.RadioButton();
            this.pnlFill = new System.Windows.Forms.Panel();
            this.ipOffLineInput = new DRAVEVIO.Robotics.Paint.RobView.GUILibrary.IPAddressControl.IPAddressControl();
            this.txtIPEnd = new DRAVEVIO.Robotics.Paint.RobView.GUILibrary.IPAddressControl.IPAddressControl();
            this.txtIPStart = new DRAVEVIO.Robotics.Paint.RobView.GUILibrary.IPAddressControl.IPAddressControl();
            this.pnlBottom.SuspendLayout();
            this.pnlFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.button1.Location = new System.Drawing.Point(632, 146);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(80, 24);
            this.button1.TabIndex = 17;
            this.button1.Text = "Cancel";
            this.button1.Click += new System.EventHandler(this.OnCancel);
            // 
            // btnScan
            // 
            this.btnScan.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnScan.Location = new System.Drawing.Point(12, 16);
            this.btnScan.Name = "btnScan";
            this.btnScan.Size = new System.Drawing.Size(127, 24);
            this.btnScan.TabIndex = 19;
            this.btnScan.Text = "Scan For Controllers...";
            this.btnScan.Click += new System.EventHandler(this.OnScanClick);
            // 
            // lvControllers
            // 
            this.lvControllers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader29,
            this.columnHeader5,
            this.columnHeader27,
            this.columnHeader28,
            this.colVersion});
            this.lvControllers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvControllers.FullRowSelect = true;
            this.lvControllers.GridLines = true;
            this.lvControllers.Location = new System.Drawing.Point(0, 0);
            this.lvControllers.MultiSelect = false;
            this.lvControllers.Name = "lvControllers";
            this.lvControllers.Size = new System.Drawing.Size(730, 241);
            this.lvControllers.TabIndex = 20;
            this.lvControllers.UseCompatibleStateImageBehavior = false;
            this.lvControllers.View = System.Windows.Forms.View.Details;
            this.lvControllers.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            this.lvControllers.DoubleClick += new System.EventHandler(this.OnDoubleClick);
            // 
            // columnHeader29
            // 
            this.columnHeader29.Name = "columnHeader29";
            this.columnHeader29.Text = "ControllerType";
            this.columnHeader29.Width = 83;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Name = "columnHeader5";
            this.columnHeader5.Text = "IP Address";
            this.columnHeader5.Width = 97;
            // 
            // columnHeader27
            // 
            this.columnHeader27.Name = "columnHeader27";
            this.columnHeader27.Text = "ControllerName";
            this.columnHeader27.Width = 220;
            // 
            // columnHeader28
            // 
            this.columnHeader28.Name = "columnHeader28";
            this.columnHeader28.Text = "SystemName";
            this.columnHeader28.Width = 220;
            // 
            // colVersion
            // 
            this.colVersion.Name = "colVersion";
            this.colVersion.Text = "Version";
            this.colVersion.Width = 105;
            // 
            // btnAdd
            // 
            this.btnAdd.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnAdd.Location = new System.Drawing.Point(485, 146);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(141, 24);
            this.btnAdd.TabIndex = 21;
            this.btnAdd.Text = "Add Selected Controller";
            this.btnAdd.Click += new System.EventHandler(this.OnAddController);
            // 
            // label5
            // 
            this.label5.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(329, 25);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(54, 13);
            this.label5.TabIndex = 33;
            this.label5.Text = "Scan To :";
            this.label5.Visible = false;
            // 
            // label6
            // 
            this.label6.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(143, 25);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(64, 13);
            this.label6.TabIndex = 32;
            this.label6.Text = "Scan From :";
            this.label6.Visible = false;
            // 
            // rbLocalHost
            // 
            this.rbLocalHost.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.rbLocalHost.AutoSize = true;
            this.rbLocalHost.Location = new System.Drawing.Point(12, 127);
            this.rbLocalHost.Name = "rbLocalHost";
            this.rbLocalHost.Size = new System.Drawing.Size(73, 17);
            this.rbLocalHost.TabIndex = 40;
            this.rbLocalHost.Text = "LocalHost";
            this.rbLocalHost.UseVisualStyleBackColor = true;
            this.rbLocalHost.CheckedChanged += new System.EventHandler(this.rbLocalHost_CheckedChanged);
            // 
            // rbRangeIP
            // 
            this.rbRangeIP.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.rbRangeIP.AutoSize = true;
            this.rbRangeIP.Location = new System.Drawing.Point(12, 104);
            this.rbRangeIP.Name = "rbRangeIP";
            this.rbRangeIP.Size = new System.Drawing.Size(93, 17);
            this.rbRangeIP.TabIndex = 39;
            this.rbRangeIP.Text = "Multiple nodes";
            this.rbRangeIP.UseVisualStyleBackColor = true;
            this.rbRangeIP.CheckedChanged += new System.EventHandler(this.rbRangeIP_CheckedChanged);
            // 
            // rbOneIP
            // 
            this.rbOneIP.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.rbOneIP.AutoSize = true;
            this.rbOneIP.Location = new System.Drawing.Point(12, 81);
            this.rbOneIP.Name = "rbOneIP";
            this.rbOneIP.Size = new System.Drawing.Size(81, 17);
            this.rbOneIP.TabIndex = 38;
            this.rbOneIP.Text = "Single node";
            this.rbOneIP.UseVisualStyleBackColor = true;
            this.rbOneIP.CheckedChanged += new System.EventHandler(this.rbOneIP_CheckedChanged);
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.rbNetScanner);
            this.pnlBottom.Controls.Add(this.cbRobotControllerTypes);
            this.pnlBottom.Controls.Add(this.ipOffLineInput);
            this.pnlBottom.Controls.Add(this.rbOffLineInput);
            this.pnlBottom.Controls.Add(this.btnScan);
            this.pnlBottom.Controls.Add(this.rbLocalHost);
            this.pnlBottom.Controls.Add(this.button1);
            this.pnlBottom.Controls.Add(this.rbRangeIP);
            this.pnlBottom.Controls.Add(this.btnAdd);
            this.pnlBottom.Controls.Add(this.rbOneIP);
            this.pnlBottom.Controls.Add(this.label6);
            this.pnlBottom.Controls.Add(this.txtIPEnd);
            this.pnlBottom.Controls.Add(this.label5);
            this.pnlBottom.Controls.Add(this.txtIPStart);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(0, 241);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(730, 177);
            this.pnlBottom.TabIndex = 41;
            // 
            // rbNetScanner
            // 
            this.rbNetScanner.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.rbNetScanner.AutoSize = true;
            this.rbNetScanner.Checked = true;
            this.rbNetScanner.Location = new System.Drawing.Point(12, 58);
            this.rbNetScanner.Name = "rbNetScanner";
            this.rbNetScanner.Size = new System.Drawing.Size(104, 17);
            this.rbNetScanner.TabIndex = 52;
            this.rbNetScanner.TabStop = true;
            this.rbNetScanner.Text = "Use NetScanner";
            this.rbNetScanner.UseVisualStyleBackColor = true;
            this.rbNetScanner.CheckedChanged += new System.EventHandler(this.rbNetScanner_CheckedChanged);
            // 
            // cbRobotControllerTypes
            // 
            this.cbRobotControllerTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbRobotControllerTypes.FormattingEnabled = true;
            this.cbRobotControllerTypes.Location = new System.Drawing.Point(262, 146);
            this.cbRobotControllerTypes.Name = "cbRobotControllerTypes";
            this.cbRobotControllerTypes.Size = new System.Drawing.Size(121, 21);
            this.cbRobotControllerTypes.TabIndex = 51;
            this.cbRobotControllerTypes.Visible = false;
            // 
            // rbOffLineInput
            // 
            this.rbOffLineInput.AutoSize = true;
            this.rbOffLineInput.Location = new System.Drawing.Point(12, 150);
            this.rbOffLineInput.Name = "rbOffLineInput";
            this.rbOffLineInput.Size = new System.Drawing.Size(86, 17);
            this.rbOffLineInput.TabIndex = 49;
            this.rbOffLineInput.Text = "OffLine Input";
            this.rbOffLineInput.UseVisualStyleBackColor = true;
            this.rbOffLineInput.CheckedChanged += new System.EventHandler(this.rbOffLineInput_CheckedChanged);
            // 
            // pnlFill
            // 
            this.pnlFill.Controls.Add(this.lvControllers);
            this.pnlFill.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFill.Location = new System.Drawing.Point(0, 0);
            this.pnlFill.Name = "pnlFill";
            this.pnlFill.Size = new System.Drawing.Size(730, 241);
            this.pnlFill.TabIndex = 42;
            // 
            // ipOffLineInput
            // 
            this.ipOffLineInput.AllowInternalTab = false;
            this.ipOffLineInput.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.ipOffLineInput.AutoHeight = true;
            this.ipOffLineInput.BackColor = System.Drawing.SystemColors.Window;
            this.ipOffLineInput.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ipOffLineInput.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.ipOffLineInput.IPAddress = ((System.Net.IPAddress)(resources.GetObject("ipOffLineInput.IPAddress")));
            this.ipOffLineInput.Location = new System.Drawing.Point(146, 146);
            this.ipOffLineInput.MinimumSize = new System.Drawing.Size(87, 20);
            this.ipOffLineInput.Name = "ipOffLineInput";
            this.ipOffLineInput.ReadOnly = false;
            this.ipOffLineInput.Size = new System.Drawing.Size(110, 20);
            this.ipOffLineInput.TabIndex = 50;
            this.ipOffLineInput.Text = "...";
            this.ipOffLineInput.Visible = false;
            // 
            // txtIPEnd
            // 
            this.txtIPEnd.AllowInternalTab = false;
            this.txtIPEnd.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.txtIPEnd.AutoHeight = true;
            this.txtIPEnd.BackColor = System.Drawing.SystemColors.Window;
            this.txtIPEnd.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.txtIPEnd.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.txtIPEnd.IPAddress = ((System.Net.IPAddress)(resources.GetObject("txtIPEnd.IPAddress")));
            this.txtIPEnd.Location = new System.Drawing.Point(389, 21);
            this.txtIPEnd.MinimumSize = new System.Drawing.Size(87, 20);
            this.txtIPEnd.Name = "txtIPEnd";
            this.txtIPEnd.ReadOnly = false;
            this.txtIPEnd.Size = new System.Drawing.Size(110, 20);
            this.txtIPEnd.TabIndex = 35;
            this.txtIPEnd.Text = "...";
            this.txtIPEnd.Visible = false;
            // 
            // txtIPStart
            // 
            this.txtIPStart.AllowInternalTab = false;
            this.txtIPStart.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.txtIPStart.AutoHeight = true;
            this.txtIPStart.BackColor = System.Drawing.SystemColors.Window;
            this.txtIPStart.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.txtIPStart.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.txtIPStart.IPAddress = ((System.Net.IPAddress)(resources.GetObject("txtIPStart.IPAddress")));
            this.txtIPStart.Location = new System.Drawing.Point(213, 22);
            this.txtIPStart.MinimumSize = new System.Drawing.Size(87, 20);
            this.txtIPStart.Name = "txtIPStart";
            this.txtIPStart.ReadOnly = false;
            this.txtIPStart.Size = new System.Drawing.Size(110, 20);
            this.txtIPStart.TabIndex = 34;
            this.txtIPStart.Text = "...";
            this.txtIPStart.Visible = false;
            // 
            // ControllerBrowser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(730, 418);
            this.Controls.Add(this.pnlFill);
            this.Controls.Add(this.pnlBottom);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ControllerBrowser";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Available Controllers";
            this.Load += new System.EventHandler(this.OnLoad);
            this.pnlBottom.ResumeLayout(false);
            this.pnlBottom.PerformLayout();
            this.pnlFill.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
