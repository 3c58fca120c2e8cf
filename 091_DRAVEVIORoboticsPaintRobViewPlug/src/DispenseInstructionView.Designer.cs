namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    partial class DispenseInstructionView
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
            this.gbDispenseInstruction = new System.Windows.Forms.GroupBox();
            this.lblRoutine = new System.Windows.Forms.Label();
            this.tbRoutine = new System.Windows.Forms.TextBox();
            this.gbParameters = new System.Windows.Forms.GroupBox();
            this.tbPrePressure = new System.Windows.Forms.TextBox();
            this.tbNeedleNo = new System.Windows.Forms.TextBox();
            this.tbFillLevel = new System.Windows.Forms.TextBox();
            this.lblPrePressure = new System.Windows.Forms.Label();
            this.tbFilterNo = new System.Windows.Forms.TextBox();
            this.lblNeedleNo = new System.Windows.Forms.Label();
            this.lblFilterNo = new System.Windows.Forms.Label();
            this.lbBead = new System.Windows.Forms.Label();
            this.btnEditBead = new System.Windows.Forms.Button();
            this.cbBead = new System.Windows.Forms.ComboBox();
            this.lblFillAmount = new System.Windows.Forms.Label();
            this.lblFillLevel = new System.Windows.Forms.Label();
            this.tbFillAmount = new System.Windows.Forms.TextBox();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.ttDispenseInstruction = new System.Windows.Forms.ToolTip(this.components);
            this.gbDispenseInstruction.SuspendLayout();
            this.gbParameters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // gbDispenseInstruction
            // 
            this.gbDispenseInstruction.Controls.Add(this.lblRoutine);
            this.gbDispenseInstruction.Controls.Add(this.tbRoutine);
            this.gbDispenseInstruction.Controls.Add(this.gbParameters);
            this.gbDispenseInstruction.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbDispenseInstruction.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbDispenseInstruction.Location = new System.Drawing.Point(0, 0);
            this.gbDispenseInstruction.Name = "gbDispenseInstruction";
            this.gbDispenseInstruction.Size = new System.Drawing.Size(190, 864);
            this.gbDispenseInstruction.TabIndex = 0;
            this.gbDispenseInstruction.TabStop = false;
            this.gbDispenseInstruction.Text = "Dispense Instruction";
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
            this.tbRoutine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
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
            this.gbParameters.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbParameters.Controls.Add(this.tbPrePressure);
            this.gbParameters.Controls.Add(this.tbNeedleNo);
            this.gbParameters.Controls.Add(this.tbFillLevel);
            this.gbParameters.Controls.Add(this.lblPrePressure);
            this.gbParameters.Controls.Add(this.tbFilterNo);
            this.gbParameters.Controls.Add(this.lblNeedleNo);
            this.gbParameters.Controls.Add(this.lblFilterNo);
            this.gbParameters.Controls.Add(this.lbBead);
            this.gbParameters.Controls.Add(this.btnEditBead);
            this.gbParameters.Controls.Add(this.cbBead);
            this.gbParameters.Controls.Add(this.lblFillAmount);
            this.gbParameters.Controls.Add(this.lblFillLevel);
            this.gbParameters.Controls.Add(this.tbFillAmount);
            this.gbParameters.Location = new System.Drawing.Point(5, 61);
            this.gbParameters.Name = "gbParameters";
            this.gbParameters.Size = new System.Drawing.Size(180, 183);
            this.gbParameters.TabIndex = 1;
            this.gbParameters.TabStop = false;
            this.gbParameters.Text = "Parameters";
            // 
            // tbPrePressure
            // 
            this.tbPrePressure.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbPrePressure.BackColor = System.Drawing.SystemColors.Window;
            this.tbPrePressure.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.tbPrePressure.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbPrePressure.Location = new System.Drawing.Point(100, 51);
            this.tbPrePressure.Name = "tbPrePressure";
            this.tbPrePressure.Size = new System.Drawing.Size(64, 25);
            this.tbPrePressure.TabIndex = 3;
            this.tbPrePressure.Tag = "";
            this.tbPrePressure.WordWrap = false;
            this.tbPrePressure.TextChanged += new System.EventHandler(this.tbAdditionalArg_TextChanged);
            this.tbPrePressure.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbAdditionalArg_KeyDown);
            this.tbPrePressure.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbAdditionalArg_KeyPress);
            this.tbPrePressure.Leave += new System.EventHandler(this.tbAdditionalArg_Leave);
            // 
            // tbNeedleNo
            // 
            this.tbNeedleNo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbNeedleNo.BackColor = System.Drawing.SystemColors.Window;
            this.tbNeedleNo.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.tbNeedleNo.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbNeedleNo.Location = new System.Drawing.Point(100, 81);
            this.tbNeedleNo.Name = "tbNeedleNo";
            this.tbNeedleNo.Size = new System.Drawing.Size(64, 25);
            this.tbNeedleNo.TabIndex = 4;
            this.tbNeedleNo.Tag = "";
            this.tbNeedleNo.WordWrap = false;
            this.tbNeedleNo.TextChanged += new System.EventHandler(this.tbAdditionalArg_TextChanged);
            this.tbNeedleNo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbAdditionalArg_KeyDown);
            this.tbNeedleNo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbAdditionalArg_KeyPress);
            this.tbNeedleNo.Leave += new System.EventHandler(this.tbAdditionalArg_Leave);
            // 
            // tbFillLevel
            // 
            this.tbFillLevel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbFillLevel.BackColor = System.Drawing.SystemColors.Window;
            this.tbFillLevel.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.tbFillLevel.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbFillLevel.Location = new System.Drawing.Point(100, 51);
            this.tbFillLevel.Name = "tbFillLevel";
            this.tbFillLevel.Size = new System.Drawing.Size(64, 25);
            this.tbFillLevel.TabIndex = 7;
            this.tbFillLevel.Tag = "";
            this.tbFillLevel.WordWrap = false;
            this.tbFillLevel.TextChanged += new System.EventHandler(this.tbAdditionalArg_TextChanged);
            this.tbFillLevel.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbAdditionalArg_KeyDown);
            this.tbFillLevel.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbAdditionalArg_KeyPress);
            this.tbFillLevel.Leave += new System.EventHandler(this.tbAdditionalArg_Leave);
            // 
            // lblPrePressure
            // 
            this.lblPrePressure.AutoSize = true;
            this.lblPrePressure.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPrePressure.Location = new System.Drawing.Point(6, 55);
            this.lblPrePressure.Name = "lblPrePressure";
            this.lblPrePressure.Size = new System.Drawing.Size(80, 17);
            this.lblPrePressure.TabIndex = 0;
            this.lblPrePressure.Text = "PrePressure:";
            // 
            // tbFilterNo
            // 
            this.tbFilterNo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbFilterNo.BackColor = System.Drawing.SystemColors.Window;
            this.tbFilterNo.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.tbFilterNo.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbFilterNo.Location = new System.Drawing.Point(100, 111);
            this.tbFilterNo.Name = "tbFilterNo";
            this.tbFilterNo.Size = new System.Drawing.Size(64, 25);
            this.tbFilterNo.TabIndex = 5;
            this.tbFilterNo.Tag = "";
            this.tbFilterNo.WordWrap = false;
            this.tbFilterNo.TextChanged += new System.EventHandler(this.tbAdditionalArg_TextChanged);
            this.tbFilterNo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbAdditionalArg_KeyDown);
            this.tbFilterNo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbAdditionalArg_KeyPress);
            this.tbFilterNo.Leave += new System.EventHandler(this.tbAdditionalArg_Leave);
            // 
            // lblNeedleNo
            // 
            this.lblNeedleNo.AutoSize = true;
            this.lblNeedleNo.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNeedleNo.Location = new System.Drawing.Point(6, 85);
            this.lblNeedleNo.Name = "lblNeedleNo";
            this.lblNeedleNo.Size = new System.Drawing.Size(71, 17);
            this.lblNeedleNo.TabIndex = 0;
            this.lblNeedleNo.Text = "NeedleNo:";
            // 
            // lblFilterNo
            // 
            this.lblFilterNo.AutoSize = true;
            this.lblFilterNo.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFilterNo.Location = new System.Drawing.Point(6, 115);
            this.lblFilterNo.Name = "lblFilterNo";
            this.lblFilterNo.Size = new System.Drawing.Size(57, 17);
            this.lblFilterNo.TabIndex = 0;
            this.lblFilterNo.Text = "FilterNo:";
            // 
            // lbBead
            // 
            this.lbBead.AutoSize = true;
            this.lbBead.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbBead.Location = new System.Drawing.Point(6, 25);
            this.lbBead.Name = "lbBead";
            this.lbBead.Size = new System.Drawing.Size(40, 17);
            this.lbBead.TabIndex = 0;
            this.lbBead.Text = "Bead:";
            // 
            // btnEditBead
            // 
            this.btnEditBead.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEditBead.BackgroundImage = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor.Properties.Resources.greenLines;
            this.btnEditBead.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnEditBead.Location = new System.Drawing.Point(139, 20);
            this.btnEditBead.Name = "btnEditBead";
            this.btnEditBead.Size = new System.Drawing.Size(26, 26);
            this.btnEditBead.TabIndex = 2;
            this.btnEditBead.UseVisualStyleBackColor = true;
            this.btnEditBead.Click += new System.EventHandler(this.btnEditBead_Click);
            // 
            // cbBead
            // 
            this.cbBead.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbBead.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBead.FormattingEnabled = true;
            this.cbBead.IntegralHeight = false;
            this.cbBead.Location = new System.Drawing.Point(80, 21);
            this.cbBead.MaxDropDownItems = 16;
            this.cbBead.Name = "cbBead";
            this.cbBead.Size = new System.Drawing.Size(56, 25);
            this.cbBead.TabIndex = 1;
            this.cbBead.SelectionChangeCommitted += new System.EventHandler(this.cbBead_SelectionChangeCommitted);
            // 
            // lblFillAmount
            // 
            this.lblFillAmount.AutoSize = true;
            this.lblFillAmount.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFillAmount.Location = new System.Drawing.Point(6, 25);
            this.lblFillAmount.Name = "lblFillAmount";
            this.lblFillAmount.Size = new System.Drawing.Size(71, 17);
            this.lblFillAmount.TabIndex = 0;
            this.lblFillAmount.Text = "FillAmount:";
            // 
            // lblFillLevel
            // 
            this.lblFillLevel.AutoSize = true;
            this.lblFillLevel.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFillLevel.Location = new System.Drawing.Point(6, 55);
            this.lblFillLevel.Name = "lblFillLevel";
            this.lblFillLevel.Size = new System.Drawing.Size(55, 17);
            this.lblFillLevel.TabIndex = 0;
            this.lblFillLevel.Text = "FillLevel:";
            // 
            // tbFillAmount
            // 
            this.tbFillAmount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbFillAmount.BackColor = System.Drawing.SystemColors.Window;
            this.tbFillAmount.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.tbFillAmount.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbFillAmount.Location = new System.Drawing.Point(100, 21);
            this.tbFillAmount.Name = "tbFillAmount";
            this.tbFillAmount.Size = new System.Drawing.Size(64, 25);
            this.tbFillAmount.TabIndex = 6;
            this.tbFillAmount.Tag = "";
            this.tbFillAmount.WordWrap = false;
            this.tbFillAmount.TextChanged += new System.EventHandler(this.tbAdditionalArg_TextChanged);
            this.tbFillAmount.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbAdditionalArg_KeyDown);
            this.tbFillAmount.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbAdditionalArg_KeyPress);
            this.tbFillAmount.Leave += new System.EventHandler(this.tbAdditionalArg_Leave);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // ttDispenseInstruction
            // 
            this.ttDispenseInstruction.AutoPopDelay = 5000;
            this.ttDispenseInstruction.InitialDelay = 500;
            this.ttDispenseInstruction.ReshowDelay = 250;
            // 
            // DispenseInstructionView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.Controls.Add(this.gbDispenseInstruction);
            this.Name = "DispenseInstructionView";
            this.Size = new System.Drawing.Size(190, 864);
            this.gbDispenseInstruction.ResumeLayout(false);
            this.gbDispenseInstruction.PerformLayout();
            this.gbParameters.ResumeLayout(false);
            this.gbParameters.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox gbDispenseInstruction;
        private System.Windows.Forms.TextBox tbRoutine;
        private System.Windows.Forms.Label lblRoutine;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.GroupBox gbParameters;
        private System.Windows.Forms.ToolTip ttDispenseInstruction;
        private System.Windows.Forms.Button btnEditBead;
        private System.Windows.Forms.ComboBox cbBead;
        private System.Windows.Forms.Label lbBead;
        private System.Windows.Forms.TextBox tbFillLevel;
        private System.Windows.Forms.TextBox tbFillAmount;
        private System.Windows.Forms.Label lblFillLevel;
        private System.Windows.Forms.Label lblFillAmount;
        private System.Windows.Forms.Label lblPrePressure;
        private System.Windows.Forms.TextBox tbFilterNo;
        private System.Windows.Forms.Label lblNeedleNo;
        private System.Windows.Forms.Label lblFilterNo;
        private System.Windows.Forms.TextBox tbNeedleNo;
        private System.Windows.Forms.TextBox tbPrePressure;
    }
}
