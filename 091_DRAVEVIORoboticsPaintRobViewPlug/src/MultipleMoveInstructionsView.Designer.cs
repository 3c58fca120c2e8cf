namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
	partial class MultipleMoveInstructionsView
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

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lblRoutines = new System.Windows.Forms.Label();
			this.tbRoutines = new System.Windows.Forms.TextBox();
			this.lblNames = new System.Windows.Forms.Label();
			this.tbNames = new System.Windows.Forms.TextBox();
			this.gbMMoveInstructions = new System.Windows.Forms.GroupBox();
			this.pnlNote = new System.Windows.Forms.Panel();
			this.pbNote = new System.Windows.Forms.PictureBox();
			this.tbNote = new System.Windows.Forms.TextBox();
			this.gbRobTargets = new System.Windows.Forms.GroupBox();
			this.gbOffset = new System.Windows.Forms.GroupBox();
			this.gbTranslate = new System.Windows.Forms.GroupBox();
			this.pnlCoordinateSystemRb = new System.Windows.Forms.Panel();
			this.rbWorkObjectCoordinate = new System.Windows.Forms.RadioButton();
			this.rbToolCoordinate = new System.Windows.Forms.RadioButton();
			this.btnTranslationApplyPlus = new System.Windows.Forms.Button();
			this.btnTranslationApplyMinus = new System.Windows.Forms.Button();
			this.nudTranslationUpdate = new System.Windows.Forms.NumericUpDown();
			this.pnlTranslationRb = new System.Windows.Forms.Panel();
			this.rbTx = new System.Windows.Forms.RadioButton();
			this.rbTy = new System.Windows.Forms.RadioButton();
			this.rbTz = new System.Windows.Forms.RadioButton();
			this.gbRotate = new System.Windows.Forms.GroupBox();
			this.btnRotationApplyPlus = new System.Windows.Forms.Button();
			this.btnRotationApplyMinus = new System.Windows.Forms.Button();
			this.nudRotationUpdate = new System.Windows.Forms.NumericUpDown();
			this.pnlRotationRb = new System.Windows.Forms.Panel();
			this.rbRx = new System.Windows.Forms.RadioButton();
			this.rbRy = new System.Windows.Forms.RadioButton();
			this.rbRz = new System.Windows.Forms.RadioButton();
			this.lblNumber = new System.Windows.Forms.Label();
			this.gbParameters = new System.Windows.Forms.GroupBox();
			this.tbFillLevel = new System.Windows.Forms.TextBox();
			this.tbFillAmount = new System.Windows.Forms.TextBox();
			this.lblFillLevel = new System.Windows.Forms.Label();
			this.lblFillAmount = new System.Windows.Forms.Label();
			this.tbPrePressure = new System.Windows.Forms.TextBox();
			this.tbFlow = new System.Windows.Forms.TextBox();
			this.lblPrePressure = new System.Windows.Forms.Label();
			this.lblFlow = new System.Windows.Forms.Label();
			this.cbWobj = new System.Windows.Forms.ComboBox();
			this.lbWobj = new System.Windows.Forms.Label();
			this.btnEditToolData = new System.Windows.Forms.Button();
			this.btnEditBead = new System.Windows.Forms.Button();
			this.tbFilterNo = new System.Windows.Forms.TextBox();
			this.tbNeedleNo = new System.Windows.Forms.TextBox();
			this.tbGunPressure = new System.Windows.Forms.TextBox();
			this.lblNeedleNo = new System.Windows.Forms.Label();
			this.lblFilterNo = new System.Windows.Forms.Label();
			this.lblGunPressure = new System.Windows.Forms.Label();
			this.cbBead = new System.Windows.Forms.ComboBox();
			this.lbBead = new System.Windows.Forms.Label();
			this.cbTool = new System.Windows.Forms.ComboBox();
			this.lbTool = new System.Windows.Forms.Label();
			this.cbSpeed = new System.Windows.Forms.ComboBox();
			this.cbZone = new System.Windows.Forms.ComboBox();
			this.lbSpeed = new System.Windows.Forms.Label();
			this.lbZone = new System.Windows.Forms.Label();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.ttMMoveInstructions = new System.Windows.Forms.ToolTip(this.components);
			this.gbMMoveInstructions.SuspendLayout();
			this.pnlNote.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbNote)).BeginInit();
			this.gbRobTargets.SuspendLayout();
			this.gbOffset.SuspendLayout();
			this.gbTranslate.SuspendLayout();
			this.pnlCoordinateSystemRb.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudTranslationUpdate)).BeginInit();
			this.pnlTranslationRb.SuspendLayout();
			this.gbRotate.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudRotationUpdate)).BeginInit();
			this.pnlRotationRb.SuspendLayout();
			this.gbParameters.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// lblRoutines
			// 
			this.lblRoutines.AutoSize = true;
			this.lblRoutines.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblRoutines.Location = new System.Drawing.Point(6, 33);
			this.lblRoutines.Name = "lblRoutines";
			this.lblRoutines.Size = new System.Drawing.Size(61, 17);
			this.lblRoutines.TabIndex = 0;
			this.lblRoutines.Text = "Routines:";
			// 
			// tbRoutines
			// 
			this.tbRoutines.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbRoutines.Cursor = System.Windows.Forms.Cursors.Default;
			this.tbRoutines.Enabled = false;
			this.tbRoutines.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbRoutines.Location = new System.Drawing.Point(70, 30);
			this.tbRoutines.Name = "tbRoutines";
			this.tbRoutines.ReadOnly = true;
			this.tbRoutines.Size = new System.Drawing.Size(101, 25);
			this.tbRoutines.TabIndex = 1;
			this.tbRoutines.TabStop = false;
			// 
			// lblNames
			// 
			this.lblNames.AutoSize = true;
			this.lblNames.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.lblNames.Location = new System.Drawing.Point(7, 28);
			this.lblNames.Name = "lblNames";
			this.lblNames.Size = new System.Drawing.Size(52, 17);
			this.lblNames.TabIndex = 2;
			this.lblNames.Text = "Names:";
			// 
			// tbNames
			// 
			this.tbNames.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbNames.Cursor = System.Windows.Forms.Cursors.Default;
			this.tbNames.Enabled = false;
			this.tbNames.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbNames.Location = new System.Drawing.Point(66, 25);
			this.tbNames.Name = "tbNames";
			this.tbNames.ReadOnly = true;
			this.tbNames.Size = new System.Drawing.Size(101, 25);
			this.tbNames.TabIndex = 3;
			this.tbNames.TabStop = false;
			// 
			// gbMMoveInstructions
			// 
			this.gbMMoveInstructions.Controls.Add(this.pnlNote);
			this.gbMMoveInstructions.Controls.Add(this.gbRobTargets);
			this.gbMMoveInstructions.Controls.Add(this.gbParameters);
			this.gbMMoveInstructions.Controls.Add(this.tbRoutines);
			this.gbMMoveInstructions.Controls.Add(this.lblRoutines);
			this.gbMMoveInstructions.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbMMoveInstructions.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.gbMMoveInstructions.Location = new System.Drawing.Point(0, 0);
			this.gbMMoveInstructions.Name = "gbMMoveInstructions";
			this.gbMMoveInstructions.Size = new System.Drawing.Size(190, 864);
			this.gbMMoveInstructions.TabIndex = 0;
			this.gbMMoveInstructions.TabStop = false;
			this.gbMMoveInstructions.Text = "Multiple Move Instructions";
			// 
			// pnlNote
			// 
			this.pnlNote.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlNote.Controls.Add(this.pbNote);
			this.pnlNote.Controls.Add(this.tbNote);
			this.pnlNote.Location = new System.Drawing.Point(5, 368);
			this.pnlNote.Name = "pnlNote";
			this.pnlNote.Size = new System.Drawing.Size(180, 84);
			this.pnlNote.TabIndex = 0;
			this.pnlNote.Visible = false;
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
			this.tbNote.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbNote.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tbNote.Location = new System.Drawing.Point(34, 3);
			this.tbNote.Multiline = true;
			this.tbNote.Name = "tbNote";
			this.tbNote.ReadOnly = true;
			this.tbNote.Size = new System.Drawing.Size(145, 78);
			this.tbNote.TabIndex = 18;
			this.tbNote.TabStop = false;
			this.tbNote.Text = "Tool is not displayed when more than 100 robtargets are selected!";
			// 
			// gbRobTargets
			// 
			this.gbRobTargets.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gbRobTargets.Controls.Add(this.gbOffset);
			this.gbRobTargets.Controls.Add(this.tbNames);
			this.gbRobTargets.Controls.Add(this.lblNames);
			this.gbRobTargets.Controls.Add(this.lblNumber);
			this.gbRobTargets.Location = new System.Drawing.Point(5, 65);
			this.gbRobTargets.Name = "gbRobTargets";
			this.gbRobTargets.Size = new System.Drawing.Size(180, 297);
			this.gbRobTargets.TabIndex = 0;
			this.gbRobTargets.TabStop = false;
			this.gbRobTargets.Text = "RobTargets";
			// 
			// gbOffset
			// 
			this.gbOffset.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gbOffset.Controls.Add(this.gbTranslate);
			this.gbOffset.Controls.Add(this.gbRotate);
			this.gbOffset.Location = new System.Drawing.Point(5, 56);
			this.gbOffset.Name = "gbOffset";
			this.gbOffset.Size = new System.Drawing.Size(170, 236);
			this.gbOffset.TabIndex = 0;
			this.gbOffset.TabStop = false;
			this.gbOffset.Text = "Offset";
			// 
			// gbTranslate
			// 
			this.gbTranslate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gbTranslate.Controls.Add(this.pnlCoordinateSystemRb);
			this.gbTranslate.Controls.Add(this.btnTranslationApplyPlus);
			this.gbTranslate.Controls.Add(this.btnTranslationApplyMinus);
			this.gbTranslate.Controls.Add(this.nudTranslationUpdate);
			this.gbTranslate.Controls.Add(this.pnlTranslationRb);
			this.gbTranslate.Location = new System.Drawing.Point(5, 24);
			this.gbTranslate.Name = "gbTranslate";
			this.gbTranslate.Size = new System.Drawing.Size(160, 117);
			this.gbTranslate.TabIndex = 4;
			this.gbTranslate.TabStop = false;
			this.gbTranslate.Text = "Translate";
			// 
			// pnlCoordinateSystemRb
			// 
			this.pnlCoordinateSystemRb.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlCoordinateSystemRb.Controls.Add(this.rbWorkObjectCoordinate);
			this.pnlCoordinateSystemRb.Controls.Add(this.rbToolCoordinate);
			this.pnlCoordinateSystemRb.Location = new System.Drawing.Point(15, 18);
			this.pnlCoordinateSystemRb.Name = "pnlCoordinateSystemRb";
			this.pnlCoordinateSystemRb.Size = new System.Drawing.Size(142, 29);
			this.pnlCoordinateSystemRb.TabIndex = 0;
			// 
			// rbWorkObjectCoordinate
			// 
			this.rbWorkObjectCoordinate.AutoSize = true;
			this.rbWorkObjectCoordinate.Dock = System.Windows.Forms.DockStyle.Left;
			this.rbWorkObjectCoordinate.Location = new System.Drawing.Point(51, 0);
			this.rbWorkObjectCoordinate.Name = "rbWorkObjectCoordinate";
			this.rbWorkObjectCoordinate.Size = new System.Drawing.Size(64, 29);
			this.rbWorkObjectCoordinate.TabIndex = 5;
			this.rbWorkObjectCoordinate.TabStop = true;
			this.rbWorkObjectCoordinate.Text = "Object";
			this.rbWorkObjectCoordinate.UseVisualStyleBackColor = true;
			// 
			// rbToolCoordinate
			// 
			this.rbToolCoordinate.AutoSize = true;
			this.rbToolCoordinate.Checked = true;
			this.rbToolCoordinate.Dock = System.Windows.Forms.DockStyle.Left;
			this.rbToolCoordinate.Location = new System.Drawing.Point(0, 0);
			this.rbToolCoordinate.Name = "rbToolCoordinate";
			this.rbToolCoordinate.Size = new System.Drawing.Size(51, 29);
			this.rbToolCoordinate.TabIndex = 4;
			this.rbToolCoordinate.TabStop = true;
			this.rbToolCoordinate.Text = "Tool";
			this.rbToolCoordinate.UseVisualStyleBackColor = true;
			// 
			// btnTranslationApplyPlus
			// 
			this.btnTranslationApplyPlus.Location = new System.Drawing.Point(90, 84);
			this.btnTranslationApplyPlus.Name = "btnTranslationApplyPlus";
			this.btnTranslationApplyPlus.Size = new System.Drawing.Size(25, 25);
			this.btnTranslationApplyPlus.TabIndex = 10;
			this.btnTranslationApplyPlus.Text = "+";
			this.btnTranslationApplyPlus.UseVisualStyleBackColor = true;
			this.btnTranslationApplyPlus.Click += new System.EventHandler(this.btnTranslationApplyPlus_Click);
			// 
			// btnTranslationApplyMinus
			// 
			this.btnTranslationApplyMinus.Location = new System.Drawing.Point(120, 84);
			this.btnTranslationApplyMinus.Name = "btnTranslationApplyMinus";
			this.btnTranslationApplyMinus.Size = new System.Drawing.Size(25, 25);
			this.btnTranslationApplyMinus.TabIndex = 11;
			this.btnTranslationApplyMinus.Text = "-";
			this.btnTranslationApplyMinus.UseVisualStyleBackColor = true;
			this.btnTranslationApplyMinus.Click += new System.EventHandler(this.btnTranslationApplyMinus_Click);
			// 
			// nudTranslationUpdate
			// 
			this.nudTranslationUpdate.AllowDrop = true;
			this.nudTranslationUpdate.DecimalPlaces = 2;
			this.nudTranslationUpdate.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
			this.nudTranslationUpdate.Location = new System.Drawing.Point(14, 84);
			this.nudTranslationUpdate.Maximum = new decimal(new int[] {
            8388608,
            0,
            0,
            0});
			this.nudTranslationUpdate.Name = "nudTranslationUpdate";
			this.nudTranslationUpdate.Size = new System.Drawing.Size(68, 25);
			this.nudTranslationUpdate.TabIndex = 9;
			this.nudTranslationUpdate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.nudTranslationUpdate.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.nudTranslationUpdate.ValueChanged += new System.EventHandler(this.nudTranslationUpdate_ValueChanged);
			this.nudTranslationUpdate.KeyUp += new System.Windows.Forms.KeyEventHandler(this.nudTranslationUpdate_KeyUp);
			// 
			// pnlTranslationRb
			// 
			this.pnlTranslationRb.Controls.Add(this.rbTx);
			this.pnlTranslationRb.Controls.Add(this.rbTy);
			this.pnlTranslationRb.Controls.Add(this.rbTz);
			this.pnlTranslationRb.Location = new System.Drawing.Point(8, 46);
			this.pnlTranslationRb.Name = "pnlTranslationRb";
			this.pnlTranslationRb.Size = new System.Drawing.Size(138, 29);
			this.pnlTranslationRb.TabIndex = 0;
			// 
			// rbTx
			// 
			this.rbTx.Checked = true;
			this.rbTx.ForeColor = System.Drawing.Color.Red;
			this.rbTx.Location = new System.Drawing.Point(7, 6);
			this.rbTx.Name = "rbTx";
			this.rbTx.Size = new System.Drawing.Size(34, 21);
			this.rbTx.TabIndex = 6;
			this.rbTx.TabStop = true;
			this.rbTx.Text = "X";
			this.rbTx.UseVisualStyleBackColor = true;
			// 
			// rbTy
			// 
			this.rbTy.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.rbTy.ForeColor = System.Drawing.Color.Green;
			this.rbTy.Location = new System.Drawing.Point(54, 6);
			this.rbTy.Name = "rbTy";
			this.rbTy.Size = new System.Drawing.Size(33, 21);
			this.rbTy.TabIndex = 7;
			this.rbTy.Text = "Y";
			this.rbTy.UseVisualStyleBackColor = true;
			// 
			// rbTz
			// 
			this.rbTz.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.rbTz.ForeColor = System.Drawing.Color.Blue;
			this.rbTz.Location = new System.Drawing.Point(99, 6);
			this.rbTz.Name = "rbTz";
			this.rbTz.Size = new System.Drawing.Size(33, 21);
			this.rbTz.TabIndex = 8;
			this.rbTz.Text = "Z";
			this.rbTz.UseVisualStyleBackColor = true;
			// 
			// gbRotate
			// 
			this.gbRotate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gbRotate.Controls.Add(this.btnRotationApplyPlus);
			this.gbRotate.Controls.Add(this.btnRotationApplyMinus);
			this.gbRotate.Controls.Add(this.nudRotationUpdate);
			this.gbRotate.Controls.Add(this.pnlRotationRb);
			this.gbRotate.Location = new System.Drawing.Point(5, 147);
			this.gbRotate.Name = "gbRotate";
			this.gbRotate.Size = new System.Drawing.Size(160, 84);
			this.gbRotate.TabIndex = 16;
			this.gbRotate.TabStop = false;
			this.gbRotate.Text = "Rotate (tool)";
			// 
			// btnRotationApplyPlus
			// 
			this.btnRotationApplyPlus.Location = new System.Drawing.Point(90, 53);
			this.btnRotationApplyPlus.Name = "btnRotationApplyPlus";
			this.btnRotationApplyPlus.Size = new System.Drawing.Size(25, 25);
			this.btnRotationApplyPlus.TabIndex = 16;
			this.btnRotationApplyPlus.Text = "+";
			this.btnRotationApplyPlus.UseVisualStyleBackColor = true;
			this.btnRotationApplyPlus.Click += new System.EventHandler(this.btnRotationApplyPlus_Click);
			// 
			// btnRotationApplyMinus
			// 
			this.btnRotationApplyMinus.Location = new System.Drawing.Point(120, 53);
			this.btnRotationApplyMinus.Name = "btnRotationApplyMinus";
			this.btnRotationApplyMinus.Size = new System.Drawing.Size(25, 25);
			this.btnRotationApplyMinus.TabIndex = 17;
			this.btnRotationApplyMinus.Text = "-";
			this.btnRotationApplyMinus.UseVisualStyleBackColor = true;
			this.btnRotationApplyMinus.Click += new System.EventHandler(this.btnRotationApplyMinus_Click);
			// 
			// nudRotationUpdate
			// 
			this.nudRotationUpdate.AllowDrop = true;
			this.nudRotationUpdate.DecimalPlaces = 2;
			this.nudRotationUpdate.Location = new System.Drawing.Point(14, 53);
			this.nudRotationUpdate.Maximum = new decimal(new int[] {
            180,
            0,
            0,
            0});
			this.nudRotationUpdate.Minimum = new decimal(new int[] {
            180,
            0,
            0,
            -2147483648});
			this.nudRotationUpdate.Name = "nudRotationUpdate";
			this.nudRotationUpdate.Size = new System.Drawing.Size(68, 25);
			this.nudRotationUpdate.TabIndex = 15;
			this.nudRotationUpdate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.nudRotationUpdate.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.nudRotationUpdate.ValueChanged += new System.EventHandler(this.nudRotationUpdate_ValueChanged);
			this.nudRotationUpdate.KeyUp += new System.Windows.Forms.KeyEventHandler(this.nudRotationUpdate_KeyUp);
			// 
			// pnlRotationRb
			// 
			this.pnlRotationRb.Controls.Add(this.rbRx);
			this.pnlRotationRb.Controls.Add(this.rbRy);
			this.pnlRotationRb.Controls.Add(this.rbRz);
			this.pnlRotationRb.Location = new System.Drawing.Point(8, 18);
			this.pnlRotationRb.Name = "pnlRotationRb";
			this.pnlRotationRb.Size = new System.Drawing.Size(138, 29);
			this.pnlRotationRb.TabIndex = 11;
			// 
			// rbRx
			// 
			this.rbRx.Checked = true;
			this.rbRx.ForeColor = System.Drawing.Color.Red;
			this.rbRx.Location = new System.Drawing.Point(7, 6);
			this.rbRx.Name = "rbRx";
			this.rbRx.Size = new System.Drawing.Size(34, 21);
			this.rbRx.TabIndex = 12;
			this.rbRx.TabStop = true;
			this.rbRx.Text = "X";
			this.rbRx.UseVisualStyleBackColor = true;
			// 
			// rbRy
			// 
			this.rbRy.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.rbRy.ForeColor = System.Drawing.Color.Green;
			this.rbRy.Location = new System.Drawing.Point(54, 6);
			this.rbRy.Name = "rbRy";
			this.rbRy.Size = new System.Drawing.Size(33, 21);
			this.rbRy.TabIndex = 13;
			this.rbRy.Text = "Y";
			this.rbRy.UseVisualStyleBackColor = true;
			// 
			// rbRz
			// 
			this.rbRz.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.rbRz.ForeColor = System.Drawing.Color.Blue;
			this.rbRz.Location = new System.Drawing.Point(99, 6);
			this.rbRz.Name = "rbRz";
			this.rbRz.Size = new System.Drawing.Size(33, 21);
			this.rbRz.TabIndex = 14;
			this.rbRz.Text = "Z";
			this.rbRz.UseVisualStyleBackColor = true;
			// 
			// lblNumber
			// 
			this.lblNumber.AutoSize = true;
			this.lblNumber.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.lblNumber.Location = new System.Drawing.Point(7, 28);
			this.lblNumber.Name = "lblNumber";
			this.lblNumber.Size = new System.Drawing.Size(59, 17);
			this.lblNumber.TabIndex = 4;
			this.lblNumber.Text = "Number:";
			this.lblNumber.Visible = false;
			// 
			// gbParameters
			// 
			this.gbParameters.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gbParameters.Controls.Add(this.tbFillLevel);
			this.gbParameters.Controls.Add(this.tbFillAmount);
			this.gbParameters.Controls.Add(this.lblFillLevel);
			this.gbParameters.Controls.Add(this.lblFillAmount);
			this.gbParameters.Controls.Add(this.tbPrePressure);
			this.gbParameters.Controls.Add(this.tbFlow);
			this.gbParameters.Controls.Add(this.lblPrePressure);
			this.gbParameters.Controls.Add(this.lblFlow);
			this.gbParameters.Controls.Add(this.cbWobj);
			this.gbParameters.Controls.Add(this.lbWobj);
			this.gbParameters.Controls.Add(this.btnEditToolData);
			this.gbParameters.Controls.Add(this.btnEditBead);
			this.gbParameters.Controls.Add(this.tbFilterNo);
			this.gbParameters.Controls.Add(this.tbNeedleNo);
			this.gbParameters.Controls.Add(this.tbGunPressure);
			this.gbParameters.Controls.Add(this.lblNeedleNo);
			this.gbParameters.Controls.Add(this.lblFilterNo);
			this.gbParameters.Controls.Add(this.lblGunPressure);
			this.gbParameters.Controls.Add(this.cbBead);
			this.gbParameters.Controls.Add(this.lbBead);
			this.gbParameters.Controls.Add(this.cbTool);
			this.gbParameters.Controls.Add(this.lbTool);
			this.gbParameters.Controls.Add(this.cbSpeed);
			this.gbParameters.Controls.Add(this.cbZone);
			this.gbParameters.Controls.Add(this.lbSpeed);
			this.gbParameters.Controls.Add(this.lbZone);
			this.gbParameters.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.gbParameters.Location = new System.Drawing.Point(4, 577);
			this.gbParameters.Name = "gbParameters";
			this.gbParameters.Size = new System.Drawing.Size(180, 261);
			this.gbParameters.TabIndex = 0;
			this.gbParameters.TabStop = false;
			this.gbParameters.Text = "Parameters";
			// 
			// tbFillLevel
			// 
			this.tbFillLevel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbFillLevel.BackColor = System.Drawing.SystemColors.Window;
			this.tbFillLevel.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.tbFillLevel.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbFillLevel.Location = new System.Drawing.Point(100, 201);
			this.tbFillLevel.Name = "tbFillLevel";
			this.tbFillLevel.Size = new System.Drawing.Size(64, 25);
			this.tbFillLevel.TabIndex = 13;
			this.tbFillLevel.Tag = "";
			this.tbFillLevel.WordWrap = false;
			this.tbFillLevel.TextChanged += new System.EventHandler(this.tbAdditionalArg_TextChanged);
			this.tbFillLevel.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbAdditionalArg_KeyDown);
			this.tbFillLevel.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbAdditionalArg_KeyPress);
			this.tbFillLevel.Leave += new System.EventHandler(this.tbAdditionalArg_Leave);
			// 
			// tbFillAmount
			// 
			this.tbFillAmount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbFillAmount.BackColor = System.Drawing.SystemColors.Window;
			this.tbFillAmount.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.tbFillAmount.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbFillAmount.Location = new System.Drawing.Point(100, 171);
			this.tbFillAmount.Name = "tbFillAmount";
			this.tbFillAmount.Size = new System.Drawing.Size(64, 25);
			this.tbFillAmount.TabIndex = 12;
			this.tbFillAmount.Tag = "";
			this.tbFillAmount.WordWrap = false;
			this.tbFillAmount.TextChanged += new System.EventHandler(this.tbAdditionalArg_TextChanged);
			this.tbFillAmount.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbAdditionalArg_KeyDown);
			this.tbFillAmount.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbAdditionalArg_KeyPress);
			this.tbFillAmount.Leave += new System.EventHandler(this.tbAdditionalArg_Leave);
			// 
			// lblFillLevel
			// 
			this.lblFillLevel.AutoSize = true;
			this.lblFillLevel.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblFillLevel.Location = new System.Drawing.Point(6, 205);
			this.lblFillLevel.Name = "lblFillLevel";
			this.lblFillLevel.Size = new System.Drawing.Size(55, 17);
			this.lblFillLevel.TabIndex = 0;
			this.lblFillLevel.Text = "FillLevel:";
			// 
			// lblFillAmount
			// 
			this.lblFillAmount.AutoSize = true;
			this.lblFillAmount.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblFillAmount.Location = new System.Drawing.Point(6, 175);
			this.lblFillAmount.Name = "lblFillAmount";
			this.lblFillAmount.Size = new System.Drawing.Size(71, 17);
			this.lblFillAmount.TabIndex = 0;
			this.lblFillAmount.Text = "FillAmount:";
			// 
			// tbPrePressure
			// 
			this.tbPrePressure.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbPrePressure.BackColor = System.Drawing.SystemColors.Window;
			this.tbPrePressure.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.tbPrePressure.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbPrePressure.Location = new System.Drawing.Point(100, 171);
			this.tbPrePressure.Name = "tbPrePressure";
			this.tbPrePressure.Size = new System.Drawing.Size(64, 25);
			this.tbPrePressure.TabIndex = 9;
			this.tbPrePressure.Tag = "";
			this.tbPrePressure.WordWrap = false;
			this.tbPrePressure.TextChanged += new System.EventHandler(this.tbAdditionalArg_TextChanged);
			this.tbPrePressure.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbAdditionalArg_KeyDown);
			this.tbPrePressure.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbAdditionalArg_KeyPress);
			this.tbPrePressure.Leave += new System.EventHandler(this.tbAdditionalArg_Leave);
			// 
			// tbFlow
			// 
			this.tbFlow.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbFlow.BackColor = System.Drawing.SystemColors.Window;
			this.tbFlow.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.tbFlow.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbFlow.Location = new System.Drawing.Point(100, 171);
			this.tbFlow.Name = "tbFlow";
			this.tbFlow.Size = new System.Drawing.Size(64, 25);
			this.tbFlow.TabIndex = 8;
			this.tbFlow.Tag = "";
			this.tbFlow.WordWrap = false;
			this.tbFlow.TextChanged += new System.EventHandler(this.tbAdditionalArg_TextChanged);
			this.tbFlow.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbAdditionalArg_KeyDown);
			this.tbFlow.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbAdditionalArg_KeyPress);
			this.tbFlow.Leave += new System.EventHandler(this.tbAdditionalArg_Leave);
			// 
			// lblPrePressure
			// 
			this.lblPrePressure.AutoSize = true;
			this.lblPrePressure.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblPrePressure.Location = new System.Drawing.Point(6, 175);
			this.lblPrePressure.Name = "lblPrePressure";
			this.lblPrePressure.Size = new System.Drawing.Size(80, 17);
			this.lblPrePressure.TabIndex = 0;
			this.lblPrePressure.Text = "PrePressure:";
			// 
			// lblFlow
			// 
			this.lblFlow.AutoSize = true;
			this.lblFlow.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblFlow.Location = new System.Drawing.Point(6, 175);
			this.lblFlow.Name = "lblFlow";
			this.lblFlow.Size = new System.Drawing.Size(37, 17);
			this.lblFlow.TabIndex = 0;
			this.lblFlow.Text = "Flow:";
			// 
			// cbWobj
			// 
			this.cbWobj.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cbWobj.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbWobj.FormattingEnabled = true;
			this.cbWobj.IntegralHeight = false;
			this.cbWobj.Location = new System.Drawing.Point(80, 111);
			this.cbWobj.MaxDropDownItems = 16;
			this.cbWobj.Name = "cbWobj";
			this.cbWobj.Size = new System.Drawing.Size(84, 24);
			this.cbWobj.TabIndex = 4;
			this.cbWobj.SelectionChangeCommitted += new System.EventHandler(this.cbWobj_SelectionChangeCommitted);
			// 
			// lbWobj
			// 
			this.lbWobj.AutoSize = true;
			this.lbWobj.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbWobj.Location = new System.Drawing.Point(6, 115);
			this.lbWobj.Name = "lbWobj";
			this.lbWobj.Size = new System.Drawing.Size(44, 17);
			this.lbWobj.TabIndex = 0;
			this.lbWobj.Text = "WObj:";
			// 
			// btnEditToolData
			// 
			this.btnEditToolData.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnEditToolData.BackgroundImage = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor.Properties.Resources.ShowTool;
			this.btnEditToolData.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.btnEditToolData.Location = new System.Drawing.Point(139, 80);
			this.btnEditToolData.Name = "btnEditToolData";
			this.btnEditToolData.Size = new System.Drawing.Size(26, 26);
			this.btnEditToolData.TabIndex = 3;
			this.btnEditToolData.UseVisualStyleBackColor = true;
			this.btnEditToolData.Click += new System.EventHandler(this.BtnEditToolData_Click);
			// 
			// btnEditBead
			// 
			this.btnEditBead.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnEditBead.BackgroundImage = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor.Properties.Resources.greenLines;
			this.btnEditBead.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.btnEditBead.Location = new System.Drawing.Point(139, 140);
			this.btnEditBead.Name = "btnEditBead";
			this.btnEditBead.Size = new System.Drawing.Size(26, 26);
			this.btnEditBead.TabIndex = 6;
			this.btnEditBead.UseVisualStyleBackColor = true;
			this.btnEditBead.Click += new System.EventHandler(this.btnEditBead_Click);
			// 
			// tbFilterNo
			// 
			this.tbFilterNo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbFilterNo.BackColor = System.Drawing.SystemColors.Window;
			this.tbFilterNo.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.tbFilterNo.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbFilterNo.Location = new System.Drawing.Point(100, 231);
			this.tbFilterNo.Name = "tbFilterNo";
			this.tbFilterNo.Size = new System.Drawing.Size(64, 25);
			this.tbFilterNo.TabIndex = 11;
			this.tbFilterNo.Tag = "";
			this.tbFilterNo.WordWrap = false;
			this.tbFilterNo.TextChanged += new System.EventHandler(this.tbAdditionalArg_TextChanged);
			this.tbFilterNo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbAdditionalArg_KeyDown);
			this.tbFilterNo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbAdditionalArg_KeyPress);
			this.tbFilterNo.Leave += new System.EventHandler(this.tbAdditionalArg_Leave);
			// 
			// tbNeedleNo
			// 
			this.tbNeedleNo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbNeedleNo.BackColor = System.Drawing.SystemColors.Window;
			this.tbNeedleNo.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.tbNeedleNo.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbNeedleNo.Location = new System.Drawing.Point(100, 201);
			this.tbNeedleNo.Name = "tbNeedleNo";
			this.tbNeedleNo.Size = new System.Drawing.Size(64, 25);
			this.tbNeedleNo.TabIndex = 10;
			this.tbNeedleNo.Tag = "";
			this.tbNeedleNo.WordWrap = false;
			this.tbNeedleNo.TextChanged += new System.EventHandler(this.tbAdditionalArg_TextChanged);
			this.tbNeedleNo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbAdditionalArg_KeyDown);
			this.tbNeedleNo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbAdditionalArg_KeyPress);
			this.tbNeedleNo.Leave += new System.EventHandler(this.tbAdditionalArg_Leave);
			// 
			// tbGunPressure
			// 
			this.tbGunPressure.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbGunPressure.BackColor = System.Drawing.SystemColors.Window;
			this.tbGunPressure.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.tbGunPressure.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbGunPressure.Location = new System.Drawing.Point(100, 171);
			this.tbGunPressure.Name = "tbGunPressure";
			this.tbGunPressure.Size = new System.Drawing.Size(64, 25);
			this.tbGunPressure.TabIndex = 7;
			this.tbGunPressure.Tag = "";
			this.tbGunPressure.WordWrap = false;
			this.tbGunPressure.TextChanged += new System.EventHandler(this.tbAdditionalArg_TextChanged);
			this.tbGunPressure.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbAdditionalArg_KeyDown);
			this.tbGunPressure.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbAdditionalArg_KeyPress);
			this.tbGunPressure.Leave += new System.EventHandler(this.tbAdditionalArg_Leave);
			// 
			// lblNeedleNo
			// 
			this.lblNeedleNo.AutoSize = true;
			this.lblNeedleNo.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblNeedleNo.Location = new System.Drawing.Point(6, 205);
			this.lblNeedleNo.Name = "lblNeedleNo";
			this.lblNeedleNo.Size = new System.Drawing.Size(71, 17);
			this.lblNeedleNo.TabIndex = 0;
			this.lblNeedleNo.Text = "NeedleNo:";
			// 
			// lblFilterNo
			// 
			this.lblFilterNo.AutoSize = true;
			this.lblFilterNo.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblFilterNo.Location = new System.Drawing.Point(6, 235);
			this.lblFilterNo.Name = "lblFilterNo";
			this.lblFilterNo.Size = new System.Drawing.Size(57, 17);
			this.lblFilterNo.TabIndex = 0;
			this.lblFilterNo.Text = "FilterNo:";
			// 
			// lblGunPressure
			// 
			this.lblGunPressure.AutoSize = true;
			this.lblGunPressure.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblGunPressure.Location = new System.Drawing.Point(6, 175);
			this.lblGunPressure.Name = "lblGunPressure";
			this.lblGunPressure.Size = new System.Drawing.Size(84, 17);
			this.lblGunPressure.TabIndex = 0;
			this.lblGunPressure.Text = "GunPressure:";
			// 
			// cbBead
			// 
			this.cbBead.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cbBead.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbBead.FormattingEnabled = true;
			this.cbBead.IntegralHeight = false;
			this.cbBead.Location = new System.Drawing.Point(80, 141);
			this.cbBead.MaxDropDownItems = 16;
			this.cbBead.Name = "cbBead";
			this.cbBead.Size = new System.Drawing.Size(56, 24);
			this.cbBead.TabIndex = 5;
			this.cbBead.SelectionChangeCommitted += new System.EventHandler(this.cbBead_SelectionChangeCommitted);
			// 
			// lbBead
			// 
			this.lbBead.AutoSize = true;
			this.lbBead.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbBead.Location = new System.Drawing.Point(6, 145);
			this.lbBead.Name = "lbBead";
			this.lbBead.Size = new System.Drawing.Size(40, 17);
			this.lbBead.TabIndex = 0;
			this.lbBead.Text = "Bead:";
			// 
			// cbTool
			// 
			this.cbTool.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cbTool.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbTool.FormattingEnabled = true;
			this.cbTool.IntegralHeight = false;
			this.cbTool.Location = new System.Drawing.Point(80, 81);
			this.cbTool.MaxDropDownItems = 16;
			this.cbTool.Name = "cbTool";
			this.cbTool.Size = new System.Drawing.Size(56, 24);
			this.cbTool.TabIndex = 2;
			this.cbTool.SelectionChangeCommitted += new System.EventHandler(this.cbTool_SelectionChangeCommitted);
			// 
			// lbTool
			// 
			this.lbTool.AutoSize = true;
			this.lbTool.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbTool.Location = new System.Drawing.Point(6, 85);
			this.lbTool.Name = "lbTool";
			this.lbTool.Size = new System.Drawing.Size(36, 17);
			this.lbTool.TabIndex = 0;
			this.lbTool.Text = "Tool:";
			// 
			// cbSpeed
			// 
			this.cbSpeed.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cbSpeed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSpeed.FormattingEnabled = true;
			this.cbSpeed.IntegralHeight = false;
			this.cbSpeed.Location = new System.Drawing.Point(80, 21);
			this.cbSpeed.MaxDropDownItems = 16;
			this.cbSpeed.Name = "cbSpeed";
			this.cbSpeed.Size = new System.Drawing.Size(84, 24);
			this.cbSpeed.TabIndex = 0;
			this.cbSpeed.SelectionChangeCommitted += new System.EventHandler(this.cbSpeeds_SelectionChangeCommitted);
			// 
			// cbZone
			// 
			this.cbZone.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cbZone.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbZone.FormattingEnabled = true;
			this.cbZone.IntegralHeight = false;
			this.cbZone.Location = new System.Drawing.Point(80, 51);
			this.cbZone.MaxDropDownItems = 16;
			this.cbZone.Name = "cbZone";
			this.cbZone.Size = new System.Drawing.Size(84, 24);
			this.cbZone.TabIndex = 1;
			this.cbZone.SelectionChangeCommitted += new System.EventHandler(this.cbZone_SelectionChangeCommitted);
			// 
			// lbSpeed
			// 
			this.lbSpeed.AutoSize = true;
			this.lbSpeed.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbSpeed.Location = new System.Drawing.Point(6, 25);
			this.lbSpeed.Name = "lbSpeed";
			this.lbSpeed.Size = new System.Drawing.Size(48, 17);
			this.lbSpeed.TabIndex = 0;
			this.lbSpeed.Text = "Speed:";
			// 
			// lbZone
			// 
			this.lbZone.AutoSize = true;
			this.lbZone.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbZone.Location = new System.Drawing.Point(6, 55);
			this.lbZone.Name = "lbZone";
			this.lbZone.Size = new System.Drawing.Size(40, 17);
			this.lbZone.TabIndex = 0;
			this.lbZone.Text = "Zone:";
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// ttMMoveInstructions
			// 
			this.ttMMoveInstructions.AutoPopDelay = 5000;
			this.ttMMoveInstructions.InitialDelay = 500;
			this.ttMMoveInstructions.ReshowDelay = 250;
			// 
			// MultipleMoveInstructionsView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gbMMoveInstructions);
			this.Name = "MultipleMoveInstructionsView";
			this.Size = new System.Drawing.Size(190, 864);
			this.gbMMoveInstructions.ResumeLayout(false);
			this.gbMMoveInstructions.PerformLayout();
			this.pnlNote.ResumeLayout(false);
			this.pnlNote.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbNote)).EndInit();
			this.gbRobTargets.ResumeLayout(false);
			this.gbRobTargets.PerformLayout();
			this.gbOffset.ResumeLayout(false);
			this.gbTranslate.ResumeLayout(false);
			this.pnlCoordinateSystemRb.ResumeLayout(false);
			this.pnlCoordinateSystemRb.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudTranslationUpdate)).EndInit();
			this.pnlTranslationRb.ResumeLayout(false);
			this.gbRotate.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.nudRotationUpdate)).EndInit();
			this.pnlRotationRb.ResumeLayout(false);
			this.gbParameters.ResumeLayout(false);
			this.gbParameters.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Label lblRoutines;
		private System.Windows.Forms.TextBox tbRoutines;
		private System.Windows.Forms.Label lblNames;
		private System.Windows.Forms.TextBox tbNames;
		private System.Windows.Forms.GroupBox gbMMoveInstructions;
		private System.Windows.Forms.GroupBox gbParameters;
		private System.Windows.Forms.Label lbSpeed;
		private System.Windows.Forms.Label lbZone;
		private System.Windows.Forms.ComboBox cbZone;
		private System.Windows.Forms.ComboBox cbSpeed;
		private System.Windows.Forms.GroupBox gbRobTargets;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private System.Windows.Forms.GroupBox gbOffset;
		private System.Windows.Forms.GroupBox gbTranslate;
		private System.Windows.Forms.Button btnTranslationApplyMinus;
		private System.Windows.Forms.NumericUpDown nudTranslationUpdate;
		private System.Windows.Forms.Panel pnlTranslationRb;
		private System.Windows.Forms.RadioButton rbTx;
		private System.Windows.Forms.RadioButton rbTy;
		private System.Windows.Forms.RadioButton rbTz;
		private System.Windows.Forms.GroupBox gbRotate;
		private System.Windows.Forms.NumericUpDown nudRotationUpdate;
		private System.Windows.Forms.Panel pnlRotationRb;
		private System.Windows.Forms.RadioButton rbRx;
		private System.Windows.Forms.RadioButton rbRy;
		private System.Windows.Forms.RadioButton rbRz;
		private System.Windows.Forms.ToolTip ttMMoveInstructions;
		private System.Windows.Forms.TextBox tbNote;
		private System.Windows.Forms.Panel pnlNote;
		private System.Windows.Forms.PictureBox pbNote;
		private System.Windows.Forms.Label lblNumber;
		private System.Windows.Forms.ComboBox cbTool;
		private System.Windows.Forms.Label lbTool;
		private System.Windows.Forms.Button btnTranslationApplyPlus;
		private System.Windows.Forms.Panel pnlCoordinateSystemRb;
		private System.Windows.Forms.RadioButton rbWorkObjectCoordinate;
		private System.Windows.Forms.RadioButton rbToolCoordinate;
		private System.Windows.Forms.Button btnRotationApplyPlus;
		private System.Windows.Forms.Button btnRotationApplyMinus;
		private System.Windows.Forms.ComboBox cbBead;
		private System.Windows.Forms.Label lbBead;
		private System.Windows.Forms.TextBox tbFilterNo;
		private System.Windows.Forms.TextBox tbNeedleNo;
		private System.Windows.Forms.TextBox tbGunPressure;
		private System.Windows.Forms.Label lblNeedleNo;
		private System.Windows.Forms.Label lblFilterNo;
		private System.Windows.Forms.Label lblGunPressure;
		private System.Windows.Forms.Button btnEditBead;
		private System.Windows.Forms.Button btnEditToolData;
		private System.Windows.Forms.ComboBox cbWobj;
		private System.Windows.Forms.Label lbWobj;
		private System.Windows.Forms.TextBox tbPrePressure;
		private System.Windows.Forms.TextBox tbFlow;
		private System.Windows.Forms.Label lblPrePressure;
		private System.Windows.Forms.Label lblFlow;
		private System.Windows.Forms.TextBox tbFillLevel;
		private System.Windows.Forms.TextBox tbFillAmount;
		private System.Windows.Forms.Label lblFillLevel;
		private System.Windows.Forms.Label lblFillAmount;
	}
}
