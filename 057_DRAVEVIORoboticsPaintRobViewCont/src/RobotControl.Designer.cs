using System.Drawing;
using Microsoft.Xna.Framework;
using DRAVEVIO.Robotics.Paint.RobView.Scene;
namespace DRAVEVIO.Robotics.Paint.RobView.Controls.Robot {
	public partial class RobotControl {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

        private DRAVEVIO.Robotics.Paint.RobView.Scene.Scene scene1;

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.scene1 = new DRAVEVIO.Robotics.Paint.RobView.Scene.Scene();
            this.SuspendLayout();
            // 
            // scene1
            // 
            this.scene1.Center = new Microsoft.Xna.Framework.Vector3(0F, 0F, 0F);
            this.scene1.CurrentCameraView = DRAVEVIO.Robotics.Paint.RobView.Scene.CameraView.Front;
            this.scene1.DistanceFromCenter = 5000F;
            this.scene1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scene1.Location = new System.Drawing.Point(0, 0);
            this.scene1.Name = "scene1";
            this.scene1.SceneDiameter = new Microsoft.Xna.Framework.Vector3(0F, 0F, 0F);
            this.scene1.ShowGrid = true;
            this.scene1.Size = new System.Drawing.Size(273, 213);
            this.scene1.TabIndex = 0;
            this.scene1.Text = "scene1";
            // 
            // RobotControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.scene1);
            this.Name = "Robot";
            this.Size = new System.Drawing.Size(273, 213);
            this.ResumeLayout(false);

        }

		#endregion
	}
}
