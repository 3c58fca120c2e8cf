namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CcEditor
{
    partial class CcEditorForm
    {
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnNew = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.btnOpen = new System.Windows.Forms.ToolStripButton();
            this.btnSave = new System.Windows.Forms.ToolStripButton();
            this.btnSaveAs = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.btnOpenLocal = new System.Windows.Forms.ToolStripButton();
            this.btnSaveLocal = new System.Windows.Forms.ToolStripButton();
            this.btnSaveAsLocal = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.btnUndo = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.lblProcs = new System.Windows.Forms.ToolStripLabel();
            this.cmbProcs = new System.Windows.Forms.ToolStripComboBox();
            this.btnDeleteRoutine = new System.Windows.Forms.ToolStripButton();
            this.btnAddRoutine = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.btnGoToText = new System.Windows.Forms.ToolStripButton();
            this.btnGoToGraph = new System.Windows.Forms.ToolStripButton();
            this.btnSettings = new System.Windows.Forms.ToolStripButton();
            this.btnCheckCode = new System.Windows.Forms.ToolStripButton();
            this.lblGridRes = new System.Windows.Forms.ToolStripLabel();
            this.tsNumUpDown = new ToolStripTraceBarItem();
            this.lblMs = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.lblFileName = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.lblCompare = new System.Windows.Forms.ToolStripLabel();
            this.btnOpenCompare = new System.Windows.Forms.ToolStripButton();
            this.btnToggle = new System.Windows.Forms.ToolStripButton();
            this.wpfHost = new System.Windows.Forms.Integration.ElementHost();
            this.wpfHostCompare = new System.Windows.Forms.Integration.ElementHost();
            this.textBoxCode = new FastColoredTextBoxNS.FastColoredTextBox();
            this.splitContainerTextCode = new System.Windows.Forms.SplitContainer();
            this.listBoxErrors = new System.Windows.Forms.ListBox();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxCode)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerTextCode)).BeginInit();
            this.splitContainerTextCode.Panel1.SuspendLayout();
            this.splitContainerTextCode.Panel2.SuspendLayout();
            this.splitContainerTextCode.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnNew,
            this.toolStripSeparator2,
            this.toolStripLabel2,
            this.btnOpen,
            this.btnSave,
            this.btnSaveAs,
            this.toolStripSeparator1,
            this.toolStripLabel1,
            this.btnOpenLocal,
            this.btnSaveLocal,
            this.btnSaveAsLocal,
            this.toolStripSeparator3,
            this.btnUndo,
            this.toolStripSeparator5,
            this.lblProcs,
            this.cmbProcs,
            this.btnDeleteRoutine,
            this.btnAddRoutine,
            this.toolStripSeparator4,
            this.btnGoToText,
            this.btnGoToGraph,
            this.btnSettings,
            this.btnCheckCode,
            this.lblGridRes,
            this.tsNumUpDown,
            this.lblMs,
            this.toolStripSeparator6,
            this.lblFileName,
            this.toolStripSeparator7,
            this.lblCompare,
            this.btnOpenCompare,
            this.btnToggle});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(998, 28);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnNew
            // 
            this.btnNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnNew.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.CcEditor.Properties.Resources.CCNew;
            this.btnNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnNew.Name = "btnNew";
            this.btnNew.Size = new System.Drawing.Size(23, 25);
            this.btnNew.Text = "New file";
            this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 28);
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(42, 25);
            this.toolStripLabel2.Text = "Robot:";
            // 
            // btnOpen
            // 
            this.btnOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnOpen.Enabled = false;
            this.btnOpen.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.CcEditor.Properties.Resources.openRobot;
            this.btnOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(23, 25);
            this.btnOpen.Text = "Open";
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // btnSave
            // 
            this.btnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSave.Enabled = false;
            this.btnSave.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.CcEditor.Properties.Resources.saveRobot;
            this.btnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(23, 25);
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnSaveAs
            // 
            this.btnSaveAs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSaveAs.Enabled = false;
            this.btnSaveAs.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.CcEditor.Properties.Resources.saveAsRobot;
            this.btnSaveAs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSaveAs.Name = "btnSaveAs";
            this.btnSaveAs.Size = new System.Drawing.Size(23, 25);
            this.btnSaveAs.Text = "Save As";
            this.btnSaveAs.Click += new System.EventHandler(this.btnSaveAs_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 28);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(25, 25);
            this.toolStripLabel1.Text = "PC:";
            // 
            // btnOpenLocal
            // 
            this.btnOpenLocal.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnOpenLocal.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.CcEditor.Properties.Resources.open;
            this.btnOpenLocal.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOpenLocal.Name = "btnOpenLocal";
            this.btnOpenLocal.Size = new System.Drawing.Size(23, 25);
            this.btnOpenLocal.Text = "Open";
            this.btnOpenLocal.Click += new System.EventHandler(this.btnOpenLocal_Click);
            // 
            // btnSaveLocal
            // 
            this.btnSaveLocal.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSaveLocal.Enabled = false;
            this.btnSaveLocal.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.CcEditor.Properties.Resources.floppy_disk;
            this.btnSaveLocal.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSaveLocal.Name = "btnSaveLocal";
            this.btnSaveLocal.Size = new System.Drawing.Size(23, 25);
            this.btnSaveLocal.Text = "Save";
            this.btnSaveLocal.Click += new System.EventHandler(this.btnSaveLocal_Click);
            // 
            // btnSaveAsLocal
            // 
            this.btnSaveAsLocal.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSaveAsLocal.Enabled = false;
            this.btnSaveAsLocal.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.CcEditor.Properties.Resources.save_as;
            this.btnSaveAsLocal.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSaveAsLocal.Name = "btnSaveAsLocal";
            this.btnSaveAsLocal.Size = new System.Drawing.Size(23, 25);
            this.btnSaveAsLocal.Text = "Save As";
            this.btnSaveAsLocal.Click += new System.EventHandler(this.btnSaveAsLocal_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 28);
            // 
            // btnUndo
            // 
            this.btnUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnUndo.Enabled = false;
            this.btnUndo.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.CcEditor.Properties.Resources.undo;
            this.btnUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUndo.Name = "btnUndo";
            this.btnUndo.Size = new System.Drawing.Size(23, 25);
            this.btnUndo.Text = "Undo";
            this.btnUndo.Click += new System.EventHandler(this.btnUndo_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 28);
            // 
            // lblProcs
            // 
            this.lblProcs.Name = "lblProcs";
            this.lblProcs.Size = new System.Drawing.Size(39, 25);
            this.lblProcs.Text = "Procs:";
            // 
            // cmbProcs
            // 
            this.cmbProcs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbProcs.Enabled = false;
            this.cmbProcs.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.cmbProcs.Name = "cmbProcs";
            this.cmbProcs.Size = new System.Drawing.Size(121, 28);
            this.cmbProcs.SelectedIndexChanged += new System.EventHandler(this.cmbProcs_SelectedIndexChanged);
            // 
            // btnDeleteRoutine
            // 
            this.btnDeleteRoutine.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDeleteRoutine.Enabled = false;
            this.btnDeleteRoutine.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.CcEditor.Properties.Resources.delete;
            this.btnDeleteRoutine.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDeleteRoutine.Name = "btnDeleteRoutine";
            this.btnDeleteRoutine.Size = new System.Drawing.Size(23, 25);
            this.btnDeleteRoutine.Text = "Delete routine";
            this.btnDeleteRoutine.Visible = false;
            this.btnDeleteRoutine.Click += new System.EventHandler(this.btnDeleteRoutine_Click);
            // 
            // btnAddRoutine
            // 
            this.btnAddRoutine.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddRoutine.Enabled = false;
            this.btnAddRoutine.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.CcEditor.Properties.Resources.add;
            this.btnAddRoutine.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddRoutine.Name = "btnAddRoutine";
            this.btnAddRoutine.Size = new System.Drawing.Size(23, 25);
            this.btnAddRoutine.Text = "Add routine";
            this.btnAddRoutine.Click += new System.EventHandler(this.btnAddRoutine_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 28);
            // 
            // btnGoToText
            // 
            this.btnGoToText.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnGoToText.Enabled = false;
            this.btnGoToText.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.CcEditor.Properties.Resources.code;
            this.btnGoToText.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnGoToText.Name = "btnGoToText";
            this.btnGoToText.Size = new System.Drawing.Size(23, 25);
            this.btnGoToText.Text = "Text";
            this.btnGoToText.Click += new System.EventHandler(this.btnGoToText_Click);
            // 
            // btnGoToGraph
            // 
            this.btnGoToGraph.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnGoToGraph.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.CcEditor.Properties.Resources.chart_bar;
            this.btnGoToGraph.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnGoToGraph.Name = "btnGoToGraph";
            this.btnGoToGraph.Size = new System.Drawing.Size(23, 25);
            this.btnGoToGraph.Text = "Graph";
            this.btnGoToGraph.Visible = false;
            this.btnGoToGraph.Click += new System.EventHandler(this.btnGoToGraph_Click);
            // 
            // btnSettings
            // 
            this.btnSettings.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSettings.Enabled = false;
            this.btnSettings.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.CcEditor.Properties.Resources.preferences;
            this.btnSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new System.Drawing.Size(23, 25);
            this.btnSettings.Text = "Settings";
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // btnCheckCode
            // 
            this.btnCheckCode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnCheckCode.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.CcEditor.Properties.Resources.text_ok;
            this.btnCheckCode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCheckCode.Name = "btnCheckCode";
            this.btnCheckCode.Size = new System.Drawing.Size(23, 25);
            this.btnCheckCode.Text = "Check Code";
            this.btnCheckCode.Visible = false;
            this.btnCheckCode.Click += new System.EventHandler(this.btnCheckCode_Click);
            // 
            // lblGridRes
            // 
            this.lblGridRes.Name = "lblGridRes";
            this.lblGridRes.Size = new System.Drawing.Size(32, 25);
            this.lblGridRes.Text = "Grid:";
            // 
            // tsNumUpDown
            // 
            this.tsNumUpDown.Max = 1000;
            this.tsNumUpDown.Min = 10;
            this.tsNumUpDown.Name = "tsNumUpDown";
            this.tsNumUpDown.Size = new System.Drawing.Size(41, 25);
            this.tsNumUpDown.Text = "500";
            this.tsNumUpDown.Value = 0.5D;
            // 
            // lblMs
            // 
            this.lblMs.Name = "lblMs";
            this.lblMs.Size = new System.Drawing.Size(23, 25);
            this.lblMs.Text = "ms";
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Margin = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 28);
            // 
            // lblFileName
            // 
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new System.Drawing.Size(58, 25);
            this.lblFileName.Text = "Filename:";
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 28);
            // 
            // lblCompare
            // 
            this.lblCompare.Name = "lblCompare";
            this.lblCompare.Size = new System.Drawing.Size(59, 25);
            this.lblCompare.Text = "Compare:";
            // 
            // btnOpenCompare
            // 
            this.btnOpenCompare.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnOpenCompare.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.CcEditor.Properties.Resources.open;
            this.btnOpenCompare.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOpenCompare.Name = "btnOpenCompare";
            this.btnOpenCompare.Size = new System.Drawing.Size(23, 25);
            this.btnOpenCompare.Text = "toolStripButton1";
            this.btnOpenCompare.Click += new System.EventHandler(this.btnOpenCompare_Click);
            // 
            // btnToggle
            // 
            this.btnToggle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnToggle.Enabled = false;
            this.btnToggle.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.CcEditor.Properties.Resources.compare;
            this.btnToggle.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnToggle.Name = "btnToggle";
            this.btnToggle.Size = new System.Drawing.Size(23, 25);
            this.btnToggle.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnToggle_MouseDown);
            this.btnToggle.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnToggle_MouseUp);
            this.btnToggle.Text = "Toggle compare sequence";
            // 
            // wpfHost
            // 
            this.wpfHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wpfHost.Location = new System.Drawing.Point(0, 28);
            this.wpfHost.Name = "wpfHost";
            this.wpfHost.Size = new System.Drawing.Size(998, 474);
            this.wpfHost.TabIndex = 1;
            this.wpfHost.Child = null;
            // 
            // wpfHostCompare
            // 
            this.wpfHostCompare.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wpfHostCompare.Location = new System.Drawing.Point(0, 28);
            this.wpfHostCompare.Name = "wpfHostCompare";
            this.wpfHostCompare.Size = new System.Drawing.Size(998, 474);
            this.wpfHostCompare.TabIndex = 1;
            this.wpfHostCompare.Visible = false;
            this.wpfHostCompare.Child = null;
            // 
            // textBoxCode
            // 
            this.textBoxCode.AutoScrollMinSize = new System.Drawing.Size(27, 14);
            this.textBoxCode.BackBrush = null;
            this.textBoxCode.CharHeight = 14;
            this.textBoxCode.CharWidth = 8;
            this.textBoxCode.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.textBoxCode.DisabledColor = System.Drawing.Color.FromArgb(100, 180, 180, 180);
            this.textBoxCode.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxCode.IsReplaceMode = false;
            this.textBoxCode.Location = new System.Drawing.Point(0, 0);
            this.textBoxCode.Name = "textBoxCode";
            this.textBoxCode.Paddings = new System.Windows.Forms.Padding(0);
            this.textBoxCode.SelectionColor = System.Drawing.Color.FromArgb(60, 0, 0, 255);
            this.textBoxCode.Size = new System.Drawing.Size(998, 395);
            this.textBoxCode.TabIndex = 2;
            this.textBoxCode.Zoom = 100;
            // 
            // splitContainerTextCode
            // 
            this.splitContainerTextCode.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerTextCode.Location = new System.Drawing.Point(0, 28);
            this.splitContainerTextCode.Name = "splitContainerTextCode";
            this.splitContainerTextCode.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerTextCode.Panel1
            // 
            this.splitContainerTextCode.Panel1.Controls.Add(this.textBoxCode);
            // 
            // splitContainerTextCode.Panel2
            // 
            this.splitContainerTextCode.Panel2.Controls.Add(this.listBoxErrors);
            this.splitContainerTextCode.Size = new System.Drawing.Size(998, 474);
            this.splitContainerTextCode.SplitterDistance = 395;
            this.splitContainerTextCode.TabIndex = 3;
            this.splitContainerTextCode.Visible = false;
            // 
            // listBoxErrors
            // 
            this.listBoxErrors.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxErrors.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.listBoxErrors.FormattingEnabled = true;
            this.listBoxErrors.ItemHeight = 18;
            this.listBoxErrors.Location = new System.Drawing.Point(0, 0);
            this.listBoxErrors.Name = "listBoxErrors";
            this.listBoxErrors.Size = new System.Drawing.Size(998, 75);
            this.listBoxErrors.TabIndex = 0;
            // 
            // CcEditorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(998, 502);
            this.Controls.Add(this.splitContainerTextCode);
            this.Controls.Add(this.wpfHost);
            this.Controls.Add(this.wpfHostCompare);
            this.Controls.Add(this.toolStrip1);
            this.Name = "CcEditorForm";
            this.Text = "CcEditorForm";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxCode)).EndInit();
            this.splitContainerTextCode.Panel1.ResumeLayout(false);
            this.splitContainerTextCode.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerTextCode)).EndInit();
            this.splitContainerTextCode.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnOpen;
        private System.Windows.Forms.ToolStripButton btnNew;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton btnSave;
        private System.Windows.Forms.ToolStripButton btnSaveAs;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnOpenLocal;
        private System.Windows.Forms.ToolStripButton btnSaveLocal;
        private System.Windows.Forms.ToolStripButton btnSaveAsLocal;
        private System.Windows.Forms.ToolStripLabel toolStripLabel2;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.Integration.ElementHost wpfHost;
        private System.Windows.Forms.Integration.ElementHost wpfHostCompare;
        private System.Windows.Forms.ToolStripButton btnSettings;
        private System.Windows.Forms.ToolStripLabel lblProcs;
        private System.Windows.Forms.ToolStripComboBox cmbProcs;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton btnGoToText;
        private System.Windows.Forms.ToolStripButton btnGoToGraph;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton btnUndo;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton btnDeleteRoutine;
        private System.Windows.Forms.ToolStripButton btnAddRoutine;
        private System.Windows.Forms.ToolStripLabel lblFileName;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private FastColoredTextBoxNS.FastColoredTextBox textBoxCode;
        private System.Windows.Forms.ToolStripButton btnCheckCode;
        private System.Windows.Forms.SplitContainer splitContainerTextCode;
        private System.Windows.Forms.ListBox listBoxErrors;
        private ToolStripTraceBarItem tsNumUpDown;
        private System.Windows.Forms.ToolStripLabel lblMs;
        private System.Windows.Forms.ToolStripLabel lblGridRes;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripLabel lblCompare;
        private System.Windows.Forms.ToolStripButton btnOpenCompare;
        private System.Windows.Forms.ToolStripButton btnToggle;
    }
}
