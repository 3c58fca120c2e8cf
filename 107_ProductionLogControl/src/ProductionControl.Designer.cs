using System.Windows.Forms;
using ZedGraph;

namespace ProductionLogControl
{
    partial class ProductionControl
    {
        private System.ComponentModel.IContainer components;
        private ZedGraphControl zedGraphControl;

        private void InitializeComponent()
        {
            this.zedGraphControl = new ZedGraph.ZedGraphControl();
            this.SuspendLayout();

            this.zedGraphControl.Name = "zedGraphControl";
            this.zedGraphControl.Dock = DockStyle.Fill;
            this.Controls.Add(this.zedGraphControl);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ProductionControl";
            this.Size = new System.Drawing.Size(472, 336);
            this.ResumeLayout(false);
        }
    }
}
