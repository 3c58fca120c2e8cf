namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    partial class SetBrushInstructionView
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.gbInstructionInformation = new System.Windows.Forms.GroupBox();
            this.lblRoutine = new System.Windows.Forms.Label();
            this.tbRoutine = new System.Windows.Forms.TextBox();
            this.gbParameters = new System.Windows.Forms.GroupBox();
            this.lblBrushNumber = new System.Windows.Forms.Label();
            this.tbBrushNumber = new System.Windows.Forms.TextBox();
            this.lblAxis = new System.Windows.Forms.Label();
            this.cbAxis = new System.Windows.Forms.ComboBox();
            this.lblPosition = new System.Windows.Forms.Label();
            this.tbPosition = new System.Windows.Forms.TextBox();
            this.lblCond = new System.Windows.Forms.Label();
            this.tbCond = new System.Windows.Forms.TextBox();
            this.lblApp = new System.Windows.Forms.Label();
            this.tbApp = new System.Windows.Forms.TextBox();
            this.gbOffsetPosition = new System.Windows.Forms.GroupBox();
            this.btnPositionApplyPlus = new System.Windows.Forms.Button();
            this.btnPositionApplyMinus = new System.Windows.Forms.Button();
            this.nudPositionUpdate = new System.Windows.Forms.NumericUpDown();
            this.pnlNoteSetBrush = new System.Windows.Forms.Panel();
            this.pbNote = new System.Windows.Forms.PictureBox();
            this.tbNote = new System.Windows.Forms.TextBox();
            this.gbBrushDetails = new System.Windows.Forms.GroupBox();
            this.btnGoToBrushTable = new System.Windows.Forms.Button();
            this.tbBrushTable = new System.Windows.Forms.TextBox();
            this.lblBrushDevice = new System.Windows.Forms.Label();
            this.cbBrushDevice = new System.Windows.Forms.ComboBox();
            this.lblBrushTable = new System.Windows.Forms.Label();
            this.cbBrushTable = new System.Windows.Forms.ComboBox();
            this.ctlGraph = new DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor.CtlGraph();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.ttSetBrushInstruction = new System.Windows.Forms.ToolTip(this.components);
            this.gbInstructionInformation.SuspendLayout();
            this.gbParameters.SuspendLayout();
            this.gbOffsetPosition.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudPositionUpdate)).BeginInit();
            this.pnlNoteSetBrush.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbNote)).BeginInit();
            this.gbBrushDetails.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // gbInstructionInformation
            // 
            this.gbInstructionInformation.Controls.Add(this.lblRoutine);
            this.gbInstructionInformation.Controls.Add(this.tbRoutine);
            this.gbInstructionInformation.Controls.Add(this.gbParameters);
            this.gbInstructionInformation.Controls.Add(this.gbOffsetPosition);
            this.gbInstructionInformation.Controls.Add(this.pnlNoteSetBrush);
            this.gbInstructionInformation.Controls.Add(this.gbBrushDetails);
            this.gbInstructionInformation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbInstructionInformation.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbInstructionInformation.Location = new System.Drawing.Point(0, 0);
            this.gbInstructionInformation.Name = "gbInstructionInformation";
            this.gbInstructionInformation.Size = new System.Drawing.Size(190, 864);
            this.gbInstructionInformation.TabIndex = 0;
            this.gbInstructionInformation.TabStop = false;
            this.gbInstructionInformation.Text = "SetBrush Instruction";
            // 
            // lblRoutine
            // 
            this.lblRoutine.AutoSize = true;
            this.lblRoutine.Location = new System.Drawing.Point(6, 33);
            this.lblRoutine.Name = "lblRoutine";
            this.lblRoutine.Size = new System.Drawing.Size(55, 17);
            this.lblRoutine.TabIndex = 0;
            this.lblRoutine.Text = "Routine:";
            // 
            // tbRoutine
            // 
            this.tbRoutine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbRoutine.Enabled = false;
            this.tbRoutine.Location = new System.Drawing.Point(70, 30);
            this.tbRoutine.Name = "tbRoutine";
            this.tbRoutine.ReadOnly = true;
            this.tbRoutine.Size = new System.Drawing.Size(101, 25);
            this.tbRoutine.TabIndex = 0;
            this.tbRoutine.TabStop = false;
            // 
            // gbParameters
            // 
            this.gbParameters.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.gbParameters.Controls.Add(this.lblBrushNumber);
            this.gbParameters.Controls.Add(this.tbBrushNumber);
            this.gbParameters.Controls.Add(this.lblAxis);
            this.gbParameters.Controls.Add(this.cbAxis);
            this.gbParameters.Controls.Add(this.lblPosition);
            this.gbParameters.Controls.Add(this.tbPosition);
            this.gbParameters.Controls.Add(this.lblCond);
            this.gbParameters.Controls.Add(this.tbCond);
            this.gbParameters.Controls.Add(this.lblApp);
            this.gbParameters.Controls.Add(this.tbApp);
            this.gbParameters.Location = new System.Drawing.Point(5, 61);
            this.gbParameters.Name = "gbParameters";
            this.gbParameters.Size = new System.Drawing.Size(180, 183);
            this.gbParameters.TabIndex = 1;
            this.gbParameters.TabStop = false;
            this.gbParameters.Text = "Parameters";
            // 
            // lblBrushNumber
            // 
            this.lblBrushNumber.AutoSize = true;
            this.lblBrushNumber.Location = new System.Drawing.Point(6, 27);
            this.lblBrushNumber.Name = "lblBrushNumber";
            this.lblBrushNumber.Size = new System.Drawing.Size(43, 17);
            this.lblBrushNumber.TabIndex = 0;
            this.lblBrushNumber.Text = "Brush:";
            // 
            // tbBrushNumber
            // 
            this.tbBrushNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbBrushNumber.Location = new System.Drawing.Point(70, 24);
            this.tbBrushNumber.Name = "tbBrushNumber";
            this.tbBrushNumber.Size = new System.Drawing.Size(91, 25);
            this.tbBrushNumber.TabIndex = 0;
            this.tbBrushNumber.TextChanged += new System.EventHandler(this.tbBrushNumber_TextChanged);
            this.tbBrushNumber.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbBrushNumber_KeyDown);
            this.tbBrushNumber.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbBrushNumber_KeyPress);
            this.tbBrushNumber.Leave += new System.EventHandler(this.tbBrushNumber_Leave);
            // 
            // lblAxis
            // 
            this.lblAxis.AutoSize = true;
            this.lblAxis.Location = new System.Drawing.Point(6, 58);
            this.lblAxis.Name = "lblAxis";
            this.lblAxis.Size = new System.Drawing.Size(34, 17);
            this.lblAxis.TabIndex = 0;
            this.lblAxis.Text = "Axis:";
            // 
            // cbAxis
            // 
            this.cbAxis.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.cbAxis.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAxis.FormattingEnabled = true;
            this.cbAxis.Location = new System.Drawing.Point(70, 55);
            this.cbAxis.Name = "cbAxis";
            this.cbAxis.Size = new System.Drawing.Size(91, 25);
            this.cbAxis.TabIndex = 1;
            this.cbAxis.SelectionChangeCommitted += new System.EventHandler(this.cbAxis_SelectionChangeCommitted);
            this.cbAxis.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cbAxis_KeyDown);
            this.cbAxis.Leave += new System.EventHandler(this.cbAxis_Leave);
            // 
            // lblPosition
            // 
            this.lblPosition.AutoSize = true;
            this.lblPosition.Location = new System.Drawing.Point(6, 89);
            this.lblPosition.Name = "lblPosition";
            this.lblPosition.Size = new System.Drawing.Size(57, 17);
            this.lblPosition.TabIndex = 0;
            this.lblPosition.Text = "Position:";
            // 
            // tbPosition
            // 
            this.tbPosition.AcceptsReturn = true;
            this.tbPosition.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbPosition.Location = new System.Drawing.Point(70, 86);
            this.tbPosition.Name = "tbPosition";
            this.tbPosition.Size = new System.Drawing.Size(91, 25);
            this.tbPosition.TabIndex = 2;
            this.tbPosition.TextChanged += new System.EventHandler(this.tbPosition_TextChanged);
            this.tbPosition.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbPosition_KeyDown);
            this.tbPosition.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbPosition_KeyPress);
            this.tbPosition.Leave += new System.EventHandler(this.tbPosition_Leave);
            this.tbPosition.Validating += new System.ComponentModel.CancelEventHandler(this.tbPosition_Validating);
            this.tbPosition.Validated += new System.EventHandler(this.tbPosition_Validated);
            // 
            // lblCond
            // 
            this.lblCond.AutoSize = true;
            this.lblCond.Location = new System.Drawing.Point(6, 151);
            this.lblCond.Name = "lblCond";
            this.lblCond.Size = new System.Drawing.Size(42, 17);
            this.lblCond.TabIndex = 0;
            this.lblCond.Text = "Cond:";
            // 
            // tbCond
            // 
            this.tbCond.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbCond.Location = new System.Drawing.Point(70, 148);
            this.tbCond.Name = "tbCond";
            this.tbCond.Size = new System.Drawing.Size(91, 25);
            this.tbCond.TabIndex = 4;
            this.tbCond.TextChanged += new System.EventHandler(this.tbCond_TextChanged);
            this.tbCond.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbCond_KeyDown);
            this.tbCond.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbCond_KeyPress);
            this.tbCond.Leave += new System.EventHandler(this.tbCond_Leave);
            // 
            // lblApp
            // 
            this.lblApp.AutoSize = true;
            this.lblApp.Location = new System.Drawing.Point(6, 120);
            this.lblApp.Name = "lblApp";
            this.lblApp.Size = new System.Drawing.Size(35, 17);
            this.lblApp.TabIndex = 0;
            this.lblApp.Text = "App:";
            // 
            // tbApp
            // 
            this.tbApp.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbApp.Location = new System.Drawing.Point(70, 117);
            this.tbApp.Name = "tbApp";
            this.tbApp.Size = new System.Drawing.Size(91, 25);
            this.tbApp.TabIndex = 3;
            this.tbApp.TextChanged += new System.EventHandler(this.tbApp_TextChanged);
            this.tbApp.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbApp_KeyDown);
            this.tbApp.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbApp_KeyPress);
            this.tbApp.Leave += new System.EventHandler(this.tbApp_Leave);
            // 
            // gbOffsetPosition
            // 
            this.gbOffsetPosition.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.gbOffsetPosition.Controls.Add(this.btnPositionApplyPlus);
            this.gbOffsetPosition.Controls.Add(this.btnPositionApplyMinus);
            this.gbOffsetPosition.Controls.Add(this.nudPositionUpdate);
            this.gbOffsetPosition.Location = new System.Drawing.Point(5, 250);
            this.gbOffsetPosition.Name = "gbOffsetPosition";
            this.gbOffsetPosition.Size = new System.Drawing.Size(180, 55);
            this.gbOffsetPosition.TabIndex = 4;
            this.gbOffsetPosition.TabStop = false;
            this.gbOffsetPosition.Text = "Offset position";
            // 
            // btnPositionApplyPlus
            // 
            this.btnPositionApplyPlus.Location = new System.Drawing.Point(90, 23);
            this.btnPositionApplyPlus.Name = "btnPositionApplyPlus";
            this.btnPositionApplyPlus.Size = new System.Drawing.Size(25, 25);
            this.btnPositionApplyPlus.TabIndex = 2;
            this.btnPositionApplyPlus.Text = "+";
            this.btnPositionApplyPlus.UseVisualStyleBackColor = true;
            this.btnPositionApplyPlus.Click += new System.EventHandler(this.btnPositionApplyPlus_Click);
            // 
            // btnPositionApplyMinus
            // 
            this.btnPositionApplyMinus.Location = new System.Drawing.Point(120, 23);
            this.btnPositionApplyMinus.Name = "btnPositionApplyMinus";
            this.btnPositionApplyMinus.Size = new System.Drawing.Size(25, 25);
            this.btnPositionApplyMinus.TabIndex = 3;
            this.btnPositionApplyMinus.Text = "-";
            this.btnPositionApplyMinus.UseVisualStyleBackColor = true;
            this.btnPositionApplyMinus.Click += new System.EventHandler(this.btnPositionApplyMinus_Click);
            // 
            // nudPositionUpdate
            // 
            this.nudPositionUpdate.AllowDrop = true;
            this.nudPositionUpdate.DecimalPlaces = 2;
            this.nudPositionUpdate.Location = new System.Drawing.Point(14, 23);
            this.nudPositionUpdate.Maximum = new decimal(new int[] {
            180,
            0,
            0,
            0});
            this.nudPositionUpdate.Minimum = new decimal(new int[] {
            180,
            0,
            0,
            -2147483648});
            this.nudPositionUpdate.Name = "nudPositionUpdate";
            this.nudPositionUpdate.Size = new System.Drawing.Size(68, 25);
            this.nudPositionUpdate.TabIndex = 1;
            this.nudPositionUpdate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.nudPositionUpdate.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudPositionUpdate.ValueChanged += new System.EventHandler(this.nudPositionUpdate_ValueChanged);
            this.nudPositionUpdate.KeyUp += new System.Windows.Forms.KeyEventHandler(this.nudPositionUpdate_KeyUp);
            // 
            // pnlNoteSetBrush
            // 
            this.pnlNoteSetBrush.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlNoteSetBrush.AutoScroll = true;
            this.pnlNoteSetBrush.Controls.Add(this.pbNote);
            this.pnlNoteSetBrush.Controls.Add(this.tbNote);
            this.pnlNoteSetBrush.Location = new System.Drawing.Point(5, 240);
            this.pnlNoteSetBrush.Name = "pnlNoteSetBrush";
            this.pnlNoteSetBrush.Size = new System.Drawing.Size(180, 84);
            this.pnlNoteSetBrush.TabIndex = 0;
            this.pnlNoteSetBrush.Visible = false;
            // 
            // pbNote
            // 
            this.pbNote.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor.Properties.Resources.user1_information;
            this.pbNote.Location = new System.Drawing.Point(8, 8);
            this.pbNote.Name = "pbNote";
            this.pbNote.Size = new System.Drawing.Size(18, 16);
            this.pbNote.TabIndex = 29;
            this.pbNote.TabStop = false;
            // 
            // tbNote
            // 
            this.tbNote.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbNote.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbNote.Location = new System.Drawing.Point(34, 3);
            this.tbNote.Multiline = true;
            this.tbNote.Name = "tbNote";
            this.tbNote.ReadOnly = true;
            this.tbNote.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbNote.Size = new System.Drawing.Size(145, 78);
            this.tbNote.TabIndex = 0;
            this.tbNote.TabStop = false;
            this.tbNote.Text = "Brush event is defined outside path! In graphical view it is displayed on nearest point on path. Check position, axis and instruction order.";
            // 
            // gbBrushDetails
            // 
            this.gbBrushDetails.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.gbBrushDetails.Controls.Add(this.btnGoToBrushTable);
            this.gbBrushDetails.Controls.Add(this.tbBrushTable);
            this.gbBrushDetails.Controls.Add(this.lblBrushDevice);
            this.gbBrushDetails.Controls.Add(this.cbBrushDevice);
            this.gbBrushDetails.Controls.Add(this.lblBrushTable);
            this.gbBrushDetails.Controls.Add(this.cbBrushTable);
            this.gbBrushDetails.Controls.Add(this.ctlGraph);
            this.gbBrushDetails.Location = new System.Drawing.Point(5, 340);
            this.gbBrushDetails.Name = "gbBrushDetails";
            this.gbBrushDetails.Size = new System.Drawing.Size(180, 347);
            this.gbBrushDetails.TabIndex = 2;
            this.gbBrushDetails.TabStop = false;
            this.gbBrushDetails.Text = "Brush details";
            // 
            // btnGoToBrushTable
            // 
            this.btnGoToBrushTable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnGoToBrushTable.BackgroundImage = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor.Properties.Resources.find;
            this.btnGoToBrushTable.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnGoToBrushTable.Location = new System.Drawing.Point(148, 56);
            this.btnGoToBrushTable.Name = "btnGoToBrushTable";
            this.btnGoToBrushTable.Size = new System.Drawing.Size(26, 26);
            this.btnGoToBrushTable.TabIndex = 2;
            this.btnGoToBrushTable.UseVisualStyleBackColor = true;
            this.btnGoToBrushTable.Visible = false;
            this.btnGoToBrushTable.Click += new System.EventHandler(this.btnGoToBrushTable_Click);
            // 
            // tbBrushTable
            // 
            this.tbBrushTable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbBrushTable.Location = new System.Drawing.Point(71, 56);
            this.tbBrushTable.Name = "tbBrushTable";
            this.tbBrushTable.Size = new System.Drawing.Size(74, 25);
            this.tbBrushTable.TabIndex = 1;
            this.tbBrushTable.Visible = false;
            this.tbBrushTable.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbBrushTable_KeyDown);
            this.tbBrushTable.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbBrushTable_KeyPress);
            // 
            // lblBrushDevice
            // 
            this.lblBrushDevice.AutoSize = true;
            this.lblBrushDevice.Location = new System.Drawing.Point(6, 28);
            this.lblBrushDevice.Name = "lblBrushDevice";
            this.lblBrushDevice.Size = new System.Drawing.Size(49, 17);
            this.lblBrushDevice.TabIndex = 13;
            this.lblBrushDevice.Text = "Device:";
            // 
            // cbBrushDevice
            // 
            this.cbBrushDevice.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.cbBrushDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBrushDevice.FormattingEnabled = true;
            this.cbBrushDevice.Location = new System.Drawing.Point(71, 25);
            this.cbBrushDevice.Name = "cbBrushDevice";
            this.cbBrushDevice.Size = new System.Drawing.Size(103, 25);
            this.cbBrushDevice.TabIndex = 0;
            this.cbBrushDevice.SelectedIndexChanged += new System.EventHandler(this.cbBrushDevice_SelectedIndexChanged);
            // 
            // lblBrushTable
            // 
            this.lblBrushTable.AutoSize = true;
            this.lblBrushTable.Location = new System.Drawing.Point(6, 59);
            this.lblBrushTable.Name = "lblBrushTable";
            this.lblBrushTable.Size = new System.Drawing.Size(42, 17);
            this.lblBrushTable.TabIndex = 14;
            this.lblBrushTable.Text = "Table:";
            // 
            // cbBrushTable
            // 
            this.cbBrushTable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.cbBrushTable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBrushTable.FormattingEnabled = true;
            this.cbBrushTable.ItemHeight = 17;
            this.cbBrushTable.Location = new System.Drawing.Point(71, 56);
            this.cbBrushTable.Name = "cbBrushTable";
            this.cbBrushTable.Size = new System.Drawing.Size(103, 25);
            this.cbBrushTable.TabIndex = 1;
            this.cbBrushTable.SelectedIndexChanged += new System.EventHandler(this.cbBrushTable_SelectedIndexChanged);
            // 
            // ctlGraph
            // 
            this.ctlGraph.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.ctlGraph.BorderFrame = false;
            this.ctlGraph.Location = new System.Drawing.Point(3, 87);
            this.ctlGraph.Name = "ctlGraph";
            this.ctlGraph.ReadOnly = false;
            this.ctlGraph.ShowValueOfChannel = true;
            this.ctlGraph.Size = new System.Drawing.Size(176, 254);
            this.ctlGraph.TabIndex = 12;
            this.ctlGraph.DoubleClick += new System.EventHandler(this.ctlGraph_Click);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // ttSetBrushInstruction
            // 
            this.ttSetBrushInstruction.AutoPopDelay = 5000;
            this.ttSetBrushInstruction.InitialDelay = 500;
            this.ttSetBrushInstruction.ReshowDelay = 250;
            // 
            // SetBrushInstructionView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.Controls.Add(this.gbInstructionInformation);
            this.Name = "SetBrushInstructionView";
            this.Size = new System.Drawing.Size(190, 864);
            this.gbInstructionInformation.ResumeLayout(false);
            this.gbInstructionInformation.PerformLayout();
            this.gbParameters.ResumeLayout(false);
            this.gbParameters.PerformLayout();
            this.gbOffsetPosition.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudPositionUpdate)).EndInit();
            this.pnlNoteSetBrush.ResumeLayout(false);
            this.pnlNoteSetBrush.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbNote)).EndInit();
            this.gbBrushDetails.ResumeLayout(false);
            this.gbBrushDetails.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox gbInstructionInformation;
        private System.Windows.Forms.TextBox tbRoutine;
        private System.Windows.Forms.TextBox tbCond;
        private System.Windows.Forms.TextBox tbApp;
        private System.Windows.Forms.Label lblRoutine;
        private System.Windows.Forms.TextBox tbPosition;
        private System.Windows.Forms.Label lblCond;
        private System.Windows.Forms.Label lblApp;
        private System.Windows.Forms.Label lblPosition;
        private System.Windows.Forms.TextBox tbBrushNumber;
        private System.Windows.Forms.Label lblAxis;
        private System.Windows.Forms.Label lblBrushNumber;
        private System.Windows.Forms.Panel pnlNoteSetBrush;
        private System.Windows.Forms.PictureBox pbNote;
        private System.Windows.Forms.TextBox tbNote;
        private System.Windows.Forms.ComboBox cbAxis;
        private DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor.CtlGraph ctlGraph;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.ComboBox cbBrushTable;
        private System.Windows.Forms.ComboBox cbBrushDevice;
        private System.Windows.Forms.Label lblBrushTable;
        private System.Windows.Forms.Label lblBrushDevice;
        private System.Windows.Forms.GroupBox gbBrushDetails;
        private System.Windows.Forms.GroupBox gbParameters;
        private System.Windows.Forms.TextBox tbBrushTable;
        private System.Windows.Forms.Button btnGoToBrushTable;
        private System.Windows.Forms.GroupBox gbOffsetPosition;
        private System.Windows.Forms.Button btnPositionApplyPlus;
        private System.Windows.Forms.Button btnPositionApplyMinus;
        private System.Windows.Forms.NumericUpDown nudPositionUpdate;
        private System.Windows.Forms.ToolTip ttSetBrushInstruction;
    }
}
