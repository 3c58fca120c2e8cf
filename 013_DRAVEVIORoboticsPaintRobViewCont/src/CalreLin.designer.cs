namespace DRAVEVIO.Robotics.Paint.RobView.Controls.CalreLin
{
	partial class CalreLin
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
            this.calreLin11 = new DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1();

            this.calreLin11.Location = new System.Drawing.Point(0, 0);
            this.calreLin11.MaximumSize = new System.Drawing.Size(200, 200);
            this.calreLin11.MinimumSize = new System.Drawing.Size(32, 32);
            this.calreLin11.Dock = System.Windows.Forms.DockStyle.Fill;
            this.calreLin11.Color = DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1.ButtonColor.White;
            this.calreLin11.LampOn = false;
            this.calreLin11.Name = "calreLin11";
            this.calreLin11.Size = new System.Drawing.Size(105, 105);
            this.calreLin11.TabIndex = 0;
            this.calreLin11.AutoSize = true;
            this.calreLin11.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.calreLin11.Cursor = System.Windows.Forms.Cursors.Hand;
            this.calreLin11.BackColor = System.Drawing.Color.Transparent;
            this.calreLin11.ToolTip = "";
            this.calreLin11.ButtonReleased += new System.EventHandler(this.calreLin11_ButtonReleased);
            this.calreLin11.ButtonPressed += new System.EventHandler(this.calreLin11_ButtonPressed);

            this.SuspendLayout();
            // 
            // CalreLin
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.calreLin11);
            this.BackColor = System.Drawing.Color.Transparent;
            this.Name = "CalreLin";
            this.Size = new System.Drawing.Size(105, 105);
            this.ResumeLayout(false);
            this.PerformLayout();
		}

		#endregion

        private DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1 calreLin11;
    }
}
