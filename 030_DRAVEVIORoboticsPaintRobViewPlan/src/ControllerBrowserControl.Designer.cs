namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructure.GUI
{
    partial class ControllerBrowserControl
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
            this.lvControllers = new System.Windows.Forms.ListView();
            this.columnHeader29 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader27 = new System.Windows.Forms.ColumnHeader();
            this.colVersion = new System.Windows.Forms.ColumnHeader();
            this.columnHeader28 = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // lvControllers
            // 
            this.lvControllers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader29,
            this.columnHeader5,
            this.columnHeader27,
            this.colVersion});
            this.lvControllers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvControllers.FullRowSelect = true;
            this.lvControllers.GridLines = true;
            this.lvControllers.Location = new System.Drawing.Point(0, 0);
            this.lvControllers.MultiSelect = false;
            this.lvControllers.Name = "lvControllers";
            this.lvControllers.Size = new System.Drawing.Size(602, 144);
            this.lvControllers.TabIndex = 21;
            this.lvControllers.UseCompatibleStateImageBehavior = false;
            this.lvControllers.View = System.Windows.Forms.View.Details;
            this.lvControllers.SelectedIndexChanged += new System.EventHandler(this.lvControllers_SelectedIndexChanged);
            // 
            // columnHeader29
            // 
            this.columnHeader29.Name = "columnHeader29";
            this.columnHeader29.Text = "ControllerType";
            this.columnHeader29.Width = 83;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Name = "columnHeader5";
            this.columnHeader5.Text = "IP Address";
            this.columnHeader5.Width = 97;
            // 
            // columnHeader27
            // 
            this.columnHeader27.Name = "columnHeader27";
            this.columnHeader27.Text = "ControllerName";
            this.columnHeader27.Width = 220;
            // 
            // colVersion
            // 
            this.colVersion.Name = "colVersion";
            this.colVersion.Text = "SystemName";
            this.colVersion.Width = 245;
            // 
            // columnHeader28
            // 
            this.columnHeader28.Name = "columnHeader28";
            this.columnHeader28.Text = "Version";
            this.columnHeader28.Width = 220;
            // 
            // ControllerBrowserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lvControllers);
            this.Name = "ControllerBrowserControl";
            this.Size = new System.Drawing.Size(602, 144);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView lvControllers;
        private System.Windows.Forms.ColumnHeader columnHeader29;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader27;
        private System.Windows.Forms.ColumnHeader columnHeader28;
        private System.Windows.Forms.ColumnHeader colVersion;
    }
}
