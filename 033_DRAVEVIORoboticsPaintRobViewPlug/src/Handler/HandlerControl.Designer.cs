namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CBS.Handler
{
	partial class HandlerControl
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
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lbAnglePos = new System.Windows.Forms.Label();
			this.txtCalibrated = new System.Windows.Forms.Label();
			this.picCalibratedStatus = new System.Windows.Forms.PictureBox();
			this.lbVerticalPos = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picCalibratedStatus)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox1.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.CBS.Properties.Resources.Arm;
			this.pictureBox1.InitialImage = null;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(299, 300);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// lbAnglePos
			// 
			this.lbAnglePos.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lbAnglePos.AutoSize = true;
			this.lbAnglePos.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbAnglePos.Location = new System.Drawing.Point(116, 35);
			this.lbAnglePos.Name = "lbAnglePos";
			this.lbAnglePos.Size = new System.Drawing.Size(52, 18);
			this.lbAnglePos.TabIndex = 2;
			this.lbAnglePos.Text = "Angle:";
			this.lbAnglePos.Visible = false;
			// 
			// txtCalibrated
			// 
			this.txtCalibrated.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtCalibrated.AutoSize = true;
			this.txtCalibrated.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtCalibrated.Location = new System.Drawing.Point(116, 10);
			this.txtCalibrated.Name = "txtCalibrated";
			this.txtCalibrated.Size = new System.Drawing.Size(85, 18);
			this.txtCalibrated.TabIndex = 3;
			this.txtCalibrated.Text = "Calibrated:";
			this.txtCalibrated.Visible = false;
			// 
			// picCalibratedStatus
			// 
			this.picCalibratedStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.picCalibratedStatus.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.CBS.Properties.Resources.bullet_ball_glass_red;
			this.picCalibratedStatus.Location = new System.Drawing.Point(203, 7);
			this.picCalibratedStatus.Name = "picCalibratedStatus";
			this.picCalibratedStatus.Size = new System.Drawing.Size(24, 24);
			this.picCalibratedStatus.TabIndex = 4;
			this.picCalibratedStatus.TabStop = false;
			this.picCalibratedStatus.Visible = false;
			// 
			// lbVerticalPos
			// 
			this.lbVerticalPos.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lbVerticalPos.AutoSize = true;
			this.lbVerticalPos.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbVerticalPos.Location = new System.Drawing.Point(116, 35);
			this.lbVerticalPos.Name = "lbVerticalPos";
			this.lbVerticalPos.Size = new System.Drawing.Size(96, 18);
			this.lbVerticalPos.TabIndex = 5;
			this.lbVerticalPos.Text = "Vertical:";
			this.lbVerticalPos.Visible = false;
			// 
			// HandlerControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.lbVerticalPos);
			this.Controls.Add(this.picCalibratedStatus);
			this.Controls.Add(this.txtCalibrated);
			this.Controls.Add(this.lbAnglePos);
			this.Controls.Add(this.pictureBox1);
			this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.Name = "HandlerControl";
			this.Size = new System.Drawing.Size(299, 300);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picCalibratedStatus)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lbAnglePos;
		private System.Windows.Forms.Label txtCalibrated;
		private System.Windows.Forms.PictureBox picCalibratedStatus;
		private System.Windows.Forms.Label lbVerticalPos;
	}
}
