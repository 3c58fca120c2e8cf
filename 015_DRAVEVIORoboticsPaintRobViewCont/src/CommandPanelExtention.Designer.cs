namespace DRAVEVIO.Robotics.Paint.RobView.Controls
{
	partial class CommandPanelExtention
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
            this.btnResetError = new System.Windows.Forms.Button();
            this.btnRecover = new System.Windows.Forms.Button();
            this.cmbRecoverMode = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // btnResetError
            // 
            this.btnResetError.Location = new System.Drawing.Point(84, 31);
            this.btnResetError.Name = "btnResetError";
            this.btnResetError.Size = new System.Drawing.Size(75, 23);
            this.btnResetError.TabIndex = 2;
            this.btnResetError.Text = "Reset Error";
            this.btnResetError.UseVisualStyleBackColor = true;
            this.btnResetError.Click += new System.EventHandler(this.btnResetError_Click);
            // 
            // btnRecover
            // 
            this.btnRecover.Location = new System.Drawing.Point(4, 31);
            this.btnRecover.Name = "btnRecover";
            this.btnRecover.Size = new System.Drawing.Size(75, 23);
            this.btnRecover.TabIndex = 3;
            this.btnRecover.Text = "Recover";
            this.btnRecover.UseVisualStyleBackColor = true;
            this.btnRecover.Click += new System.EventHandler(this.btnRecover_Click);
            // 
            // cmbRecoverMode
            // 
            this.cmbRecoverMode.FormattingEnabled = true;
            this.cmbRecoverMode.Location = new System.Drawing.Point(4, 4);
            this.cmbRecoverMode.Name = "cmbRecoverMode";
            this.cmbRecoverMode.Size = new System.Drawing.Size(155, 21);
            this.cmbRecoverMode.TabIndex = 4;
            // 
            // CommandPanelExtention
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cmbRecoverMode);
            this.Controls.Add(this.btnRecover);
            this.Controls.Add(this.btnResetError);
            this.Name = "CommandPanelExtention";
            this.Size = new System.Drawing.Size(172, 69);
            this.ResumeLayout(false);
		}

		#endregion

        private System.Windows.Forms.Button btnResetError;
        private System.Windows.Forms.Button btnRecover;
        private System.Windows.Forms.ComboBox cmbRecoverMode;

	}
}
