namespace DRAVEVIO.Robotics.Paint.RobView.Controls.JobQueueControl
{
    partial class JobQueueEditorControl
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
            this.cmbQueueProgram = new System.Windows.Forms.ComboBox();
            this.numericUpDownQuantity = new DRAVEVIO.Robotics.Paint.RobView.GUILibrary.NumericUpDownWithout0();
            this.btnCommandButton = new System.Windows.Forms.Button();
            this.numericUpDownOption = new System.Windows.Forms.NumericUpDown();
            this.grbNewJob = new System.Windows.Forms.GroupBox();
            this.lblPosition = new System.Windows.Forms.Label();
            this.numPosition = new System.Windows.Forms.NumericUpDown();
            this.btnCancel = new System.Windows.Forms.Button();
            this.cmbMaterial = new System.Windows.Forms.ComboBox();
            this.lblTextQuantityEditScreen = new System.Windows.Forms.Label();
            this.lblTextOptionsEditScreen = new System.Windows.Forms.Label();
            this.lblTextMaterialEditScreen = new System.Windows.Forms.Label();
            this.lblTextProgramEditScreen = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownQuantity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownOption)).BeginInit();
            this.grbNewJob.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPosition)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // cmbQueueProgram
            // 
            this.cmbQueueProgram.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbQueueProgram.FormattingEnabled = true;
            this.cmbQueueProgram.Location = new System.Drawing.Point(61, 19);
            this.cmbQueueProgram.Name = "cmbQueueProgram";
            this.cmbQueueProgram.Size = new System.Drawing.Size(200, 21);
            this.cmbQueueProgram.TabIndex = 27;
            this.cmbQueueProgram.Click += new System.EventHandler(this.cbQueueProgram_Click);
            // 
            // numericUpDownQuantity
            // 
            this.numericUpDownQuantity.Location = new System.Drawing.Point(61, 99);
            this.numericUpDownQuantity.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numericUpDownQuantity.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            this.numericUpDownQuantity.Name = "numericUpDownQuantity";
            this.numericUpDownQuantity.Size = new System.Drawing.Size(200, 20);
            this.numericUpDownQuantity.TabIndex = 22;
            this.numericUpDownQuantity.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // btnCommandButton
            // 
            this.btnCommandButton.Location = new System.Drawing.Point(186, 151);
            this.btnCommandButton.Name = "btnCommandButton";
            this.btnCommandButton.Size = new System.Drawing.Size(75, 23);
            this.btnCommandButton.TabIndex = 23;
            this.btnCommandButton.Text = "Append";
            this.toolTip.SetToolTip(this.btnCommandButton, "Appends a new job to the queue.");
            this.btnCommandButton.UseVisualStyleBackColor = true;
            this.btnCommandButton.Click += new System.EventHandler(this.btnCommandButton_Click);
            // 
            // numericUpDownOption
            // 
            this.numericUpDownOption.Location = new System.Drawing.Point(61, 73);
            this.numericUpDownOption.Maximum = new decimal(new int[] {
            16384,
            0,
            0,
            0});
            this.numericUpDownOption.Name = "numericUpDownOption";
            this.numericUpDownOption.Size = new System.Drawing.Size(200, 20);
            this.numericUpDownOption.TabIndex = 20;
            // 
            // grbNewJob
            // 
            this.grbNewJob.Controls.Add(this.lblPosition);
            this.grbNewJob.Controls.Add(this.numPosition);
            this.grbNewJob.Controls.Add(this.btnCancel);
            this.grbNewJob.Controls.Add(this.cmbMaterial);
            this.grbNewJob.Controls.Add(this.lblTextQuantityEditScreen);
            this.grbNewJob.Controls.Add(this.lblTextOptionsEditScreen);
            this.grbNewJob.Controls.Add(this.lblTextMaterialEditScreen);
            this.grbNewJob.Controls.Add(this.lblTextProgramEditScreen);
            this.grbNewJob.Controls.Add(this.cmbQueueProgram);
            this.grbNewJob.Controls.Add(this.numericUpDownOption);
            this.grbNewJob.Controls.Add(this.numericUpDownQuantity);
            this.grbNewJob.Controls.Add(this.btnCommandButton);
            this.grbNewJob.Location = new System.Drawing.Point(3, 3);
            this.grbNewJob.Name = "grbNewJob";
            this.grbNewJob.Size = new System.Drawing.Size(272, 180);
            this.grbNewJob.TabIndex = 28;
            this.grbNewJob.TabStop = false;
            this.grbNewJob.Text = "New Job";
            this.grbNewJob.Enter += new System.EventHandler(this.grbNewJob_Enter);
            // 
            // lblPosition
            // 
            this.lblPosition.AutoSize = true;
            this.lblPosition.Location = new System.Drawing.Point(6, 132);
            this.lblPosition.Name = "lblPosition";
            this.lblPosition.Size = new System.Drawing.Size(47, 13);
            this.lblPosition.TabIndex = 36;
            this.lblPosition.Text = "Position:";
            // 
            // numPosition
            // 
            this.numPosition.Location = new System.Drawing.Point(61, 125);
            this.numPosition.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numPosition.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numPosition.Name = "numPosition";
            this.numPosition.Size = new System.Drawing.Size(200, 20);
            this.numPosition.TabIndex = 35;
            this.numPosition.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(105, 151);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 34;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // cmbMaterial
            // 
            this.cmbMaterial.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMaterial.FormattingEnabled = true;
            this.cmbMaterial.Location = new System.Drawing.Point(61, 46);
            this.cmbMaterial.Name = "cmbMaterial";
            this.cmbMaterial.Size = new System.Drawing.Size(200, 21);
            this.cmbMaterial.TabIndex = 33;
            this.cmbMaterial.Click += new System.EventHandler(this.cmbMaterial_Click);
            // 
            // lblTextQuantityEditScreen
            // 
            this.lblTextQuantityEditScreen.AutoSize = true;
            this.lblTextQuantityEditScreen.Location = new System.Drawing.Point(6, 106);
            this.lblTextQuantityEditScreen.Name = "lblTextQuantityEditScreen";
            this.lblTextQuantityEditScreen.Size = new System.Drawing.Size(49, 13);
            this.lblTextQuantityEditScreen.TabIndex = 32;
            this.lblTextQuantityEditScreen.Text = "Quantity:";
            // 
            // lblTextOptionsEditScreen
            // 
            this.lblTextOptionsEditScreen.AutoSize = true;
            this.lblTextOptionsEditScreen.Location = new System.Drawing.Point(6, 80);
            this.lblTextOptionsEditScreen.Name = "lblTextOptionsEditScreen";
            this.lblTextOptionsEditScreen.Size = new System.Drawing.Size(46, 13);
            this.lblTextOptionsEditScreen.TabIndex = 31;
            this.lblTextOptionsEditScreen.Text = "Options:";
            // 
            // lblTextMaterialEditScreen
            // 
            this.lblTextMaterialEditScreen.AutoSize = true;
            this.lblTextMaterialEditScreen.Location = new System.Drawing.Point(6, 54);
            this.lblTextMaterialEditScreen.Name = "lblTextMaterialEditScreen";
            this.lblTextMaterialEditScreen.Size = new System.Drawing.Size(47, 13);
            this.lblTextMaterialEditScreen.TabIndex = 30;
            this.lblTextMaterialEditScreen.Text = "Material:";
            // 
            // lblTextProgramEditScreen
            // 
            this.lblTextProgramEditScreen.AutoSize = true;
            this.lblTextProgramEditScreen.Location = new System.Drawing.Point(6, 27);
            this.lblTextProgramEditScreen.Name = "lblTextProgramEditScreen";
            this.lblTextProgramEditScreen.Size = new System.Drawing.Size(49, 13);
            this.lblTextProgramEditScreen.TabIndex = 29;
            this.lblTextProgramEditScreen.Text = "Program:";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // JobQueueEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grbNewJob);
            this.Name = "JobQueueEditorControl";
            this.Size = new System.Drawing.Size(280, 186);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownQuantity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownOption)).EndInit();
            this.grbNewJob.ResumeLayout(false);
            this.grbNewJob.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPosition)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ComboBox cmbQueueProgram;
        private DRAVEVIO.Robotics.Paint.RobView.GUILibrary.NumericUpDownWithout0 numericUpDownQuantity;
        private System.Windows.Forms.Button btnCommandButton;
        private System.Windows.Forms.NumericUpDown numericUpDownOption;
        private System.Windows.Forms.GroupBox grbNewJob;
        private System.Windows.Forms.Label lblTextQuantityEditScreen;
        private System.Windows.Forms.Label lblTextOptionsEditScreen;
        private System.Windows.Forms.Label lblTextMaterialEditScreen;
        private System.Windows.Forms.Label lblTextProgramEditScreen;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ComboBox cmbMaterial;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.Label lblPosition;
        private System.Windows.Forms.NumericUpDown numPosition;
    }
}
