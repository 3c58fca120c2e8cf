namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor
{
    partial class SaveAsDialog
    {
        private global::System.ComponentModel.IContainer components;

        private global::System.Windows.Forms.Button btnSave;

        private global::System.Windows.Forms.Button btnCancel;

        private global::System.Windows.Forms.ListBox lstFiles;

        private global::System.Windows.Forms.Label lblFileName;

        private global::System.Windows.Forms.TextBox txtFileName;

        private global::System.Windows.Forms.ErrorProvider errorProvider;

        private void InitializeComponent()
        {
            this.components = new global::System.ComponentModel.Container();
            this.btnSave = new global::System.Windows.Forms.Button();
            this.btnCancel = new global::System.Windows.Forms.Button();
            this.lstFiles = new global::System.Windows.Forms.ListBox();
            this.lblFileName = new global::System.Windows.Forms.Label();
            this.txtFileName = new global::System.Windows.Forms.TextBox();
            this.errorProvider = new global::System.Windows.Forms.ErrorProvider(this.components);
            ((global::System.ComponentModel.ISupportInitialize) (this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // btnSave
            // 
            this.btnSave.Anchor =
                global::System.Windows.Forms.AnchorStyles.Bottom |
                global::System.Windows.Forms.AnchorStyles.Right;
            this.btnSave.Location = new global::System.Drawing.Point(139, 439);
            this.btnSave.Margin = new global::System.Windows.Forms.Padding(4);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new global::System.Drawing.Size(112, 32);
            this.btnSave.TabIndex = 1;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new global::System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor =
                global::System.Windows.Forms.AnchorStyles.Bottom |
                global::System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new global::System.Drawing.Point(259, 439);
            this.btnCancel.Margin = new global::System.Windows.Forms.Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new global::System.Drawing.Size(112, 32);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // lstFiles
            // 
            this.lstFiles.Anchor =
                global::System.Windows.Forms.AnchorStyles.Top |
                global::System.Windows.Forms.AnchorStyles.Bottom |
                global::System.Windows.Forms.AnchorStyles.Left |
                global::System.Windows.Forms.AnchorStyles.Right;
            this.lstFiles.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.lstFiles.FormattingEnabled = true;
            this.lstFiles.ItemHeight = 18;
            this.lstFiles.Location = new global::System.Drawing.Point(13, 18);
            this.lstFiles.Margin = new global::System.Windows.Forms.Padding(4);
            this.lstFiles.Name = "lstFiles";
            this.lstFiles.Size = new global::System.Drawing.Size(358, 346);
            this.lstFiles.TabIndex = 3;
            this.lstFiles.DoubleClick += new global::System.EventHandler(this.lstFiles_DoubleClick);
            // 
            // lblFileName
            // 
            this.lblFileName.Anchor =
                global::System.Windows.Forms.AnchorStyles.Bottom |
                global::System.Windows.Forms.AnchorStyles.Left;
            this.lblFileName.AutoSize = true;
            this.lblFileName.Location = new global::System.Drawing.Point(13, 378);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new global::System.Drawing.Size(72, 18);
            this.lblFileName.TabIndex = 4;
            this.lblFileName.Text = "Filename:";
            // 
            // txtFileName
            // 
            this.txtFileName.Anchor =
                global::System.Windows.Forms.AnchorStyles.Bottom |
                global::System.Windows.Forms.AnchorStyles.Left |
                global::System.Windows.Forms.AnchorStyles.Right;
            this.txtFileName.Location = new global::System.Drawing.Point(12, 399);
            this.txtFileName.Name = "txtFileName";
            this.txtFileName.Size = new global::System.Drawing.Size(358, 24);
            this.txtFileName.TabIndex = 0;
            this.txtFileName.TextChanged += new global::System.EventHandler(this.txtFileName_TextChanged);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // SaveAsDialog
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleDimensions = new global::System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new global::System.Drawing.Size(384, 484);
            this.Controls.Add(this.txtFileName);
            this.Controls.Add(this.lblFileName);
            this.Controls.Add(this.lstFiles);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.Margin = new global::System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new global::System.Drawing.Size(400, 500);
            this.Name = "SaveAsDialog";
            this.StartPosition = global::System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Save As to robot";
            ((global::System.ComponentModel.ISupportInitialize) (this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
