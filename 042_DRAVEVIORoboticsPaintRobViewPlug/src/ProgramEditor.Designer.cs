namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProgramEditor
{
    partial class ProgramEditor
    {
        private System.ComponentModel.IContainer components = null;
        private AppHoster appHoster;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripComboBox cbPrograms;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;

        private void InitializeComponent()
        {
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.cbPrograms = new System.Windows.Forms.ToolStripComboBox();
            this.appHoster = new AppHoster();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.cbPrograms});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(624, 30);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Font = new System.Drawing.Font("Arial", 14.25F);
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(213, 27);
            this.toolStripLabel1.Text = "Select Program To Edit:";
            // 
            // cbPrograms
            // 
            this.cbPrograms.DropDownHeight = 200;
            this.cbPrograms.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPrograms.DropDownWidth = 150;
            this.cbPrograms.Font = new System.Drawing.Font("Arial", 14.25F);
            this.cbPrograms.IntegralHeight = false;
            this.cbPrograms.MaxDropDownItems = 20;
            this.cbPrograms.Name = "cbPrograms";
            this.cbPrograms.Size = new System.Drawing.Size(251, 30);
            this.cbPrograms.Sorted = true;
            this.cbPrograms.ToolTipText = "Select current program to edit...";
            this.cbPrograms.SelectedIndexChanged += new System.EventHandler(cbPrograms_SelectedIndexChanged);
            // 
            // appHoster
            // 
            this.appHoster.BackColor = System.Drawing.Color.WhiteSmoke;
            this.appHoster.Dock = System.Windows.Forms.DockStyle.Fill;
            this.appHoster.FileName = "";
            this.appHoster.HasSplashScreen = true;
            this.appHoster.Location = new System.Drawing.Point(0, 0);
            this.appHoster.Name = "appHoster";
            this.appHoster.Size = new System.Drawing.Size(624, 506);
            this.appHoster.TabIndex = 0;
            // 
            // ProgramEditor
            // 
            this.AutoScroll = false;
            this.ClientSize = new System.Drawing.Size(624, 506);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.appHoster);
            this.Name = "ProgramEditor";
            this.Load += new System.EventHandler(this.ProgramEditor_Load);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
