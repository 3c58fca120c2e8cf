namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructure.GUI
{
    partial class IPSBrowserControl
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
            this.lvIPS = new System.Windows.Forms.ListView();
            this.colIPAddress = new System.Windows.Forms.ColumnHeader();
            this.colVersion = new System.Windows.Forms.ColumnHeader();
            this.colICProtocolVersion = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // lvIPS
            // 
            this.lvIPS.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colIPAddress,
            this.colVersion,
            this.colICProtocolVersion});
            this.lvIPS.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvIPS.FullRowSelect = true;
            this.lvIPS.GridLines = true;
            this.lvIPS.Location = new System.Drawing.Point(0, 0);
            this.lvIPS.MultiSelect = false;
            this.lvIPS.Name = "lvIPS";
            this.lvIPS.Size = new System.Drawing.Size(461, 131);
            this.lvIPS.TabIndex = 39;
            this.lvIPS.UseCompatibleStateImageBehavior = false;
            this.lvIPS.View = System.Windows.Forms.View.Details;
            this.lvIPS.SelectedIndexChanged += new System.EventHandler(this.lvIPS_SelectedIndexChanged);
            // 
            // colIPAddress
            // 
            this.colIPAddress.Name = "colIPAddress";
            this.colIPAddress.Text = "IP Address";
            this.colIPAddress.Width = 134;
            // 
            // colVersion
            // 
            this.colVersion.Name = "colVersion";
            this.colVersion.Text = "IPS Version";
            this.colVersion.Width = 186;
            // 
            // colICProtocolVersion
            // 
            this.colICProtocolVersion.Name = "colICProtocolVersion";
            this.colICProtocolVersion.Text = "IC Protocol Version";
            this.colICProtocolVersion.Width = 118;
            // 
            // IPSBrowserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lvIPS);
            this.Name = "IPSBrowserControl";
            this.Size = new System.Drawing.Size(461, 131);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView lvIPS;
        private System.Windows.Forms.ColumnHeader colIPAddress;
        private System.Windows.Forms.ColumnHeader colVersion;
        private System.Windows.Forms.ColumnHeader colICProtocolVersion;
    }
}
