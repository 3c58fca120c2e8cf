namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CBS.BasePlate
{
  partial class AddressControl
  {
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.ToolTip toolTip1;

    private System.Windows.Forms.Panel panel1;

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.panel1 = new System.Windows.Forms.Panel();
      this.SuspendLayout();
      // 
      // panel1
      // 
      this.panel1.AllowDrop = true;
      this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel1.Location = new System.Drawing.Point(0, 0);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(50, 50);
      this.panel1.TabIndex = 0;
      this.panel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseMove);
      this.panel1.Click += new System.EventHandler(this.panel1_Click);
      this.panel1.DragDrop += new System.Windows.Forms.DragEventHandler(this.panel1_DragDrop);
      this.panel1.DragEnter += new System.Windows.Forms.DragEventHandler(this.panel1_DragEnter);
      // 
      // AddressControl
      // 
      this.AllowDrop = true;
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.BackColor = System.Drawing.Color.Transparent;
      this.Controls.Add(this.panel1);
      this.Name = "AddressControl";
      this.Size = new System.Drawing.Size(50, 50);
      this.ResumeLayout(false);

    }
  }
}
