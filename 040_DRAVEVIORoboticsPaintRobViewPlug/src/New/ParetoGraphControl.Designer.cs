using ZedGraph;
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogPareto.New
{
    partial class ParetoGraphControl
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
			this.components = new System.ComponentModel.Container();
			this.zedGraphControl = new ZedGraph.ZedGraphControl();
			this.SuspendLayout();
			// 
			// zedGraphControl
			// 
			this.zedGraphControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.zedGraphControl.Location = new System.Drawing.Point(0, 0);
			this.zedGraphControl.Name = "zedGraphControl";
			this.zedGraphControl.ScrollGrace = 0;
			this.zedGraphControl.ScrollMaxX = 0;
			this.zedGraphControl.ScrollMaxY = 0;
			this.zedGraphControl.ScrollMaxY2 = 0;
			this.zedGraphControl.ScrollMinX = 0;
			this.zedGraphControl.ScrollMinY = 0;
			this.zedGraphControl.ScrollMinY2 = 0;
			this.zedGraphControl.Size = new System.Drawing.Size(897, 642);
			this.zedGraphControl.TabIndex = 0;
			// 
			// ParetoGraphControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.zedGraphControl);
			this.Name = "ParetoGraphControl";
			this.Size = new System.Drawing.Size(897, 642);
			this.ResumeLayout(false);

        }

        #endregion

    	private ZedGraphControl zedGraphControl;
    }
}
