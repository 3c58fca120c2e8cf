namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool
{
    partial class ReplicaImageControl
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
            this.picReplicaType = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.picReplicaType)).BeginInit();
            this.SuspendLayout();
            // 
            // picReplicaType
            // 
            this.picReplicaType.BackgroundImage = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool.Properties.Resources.Ips128;
            this.picReplicaType.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.picReplicaType.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.picReplicaType.Location = new System.Drawing.Point(0, 30);
            this.picReplicaType.Name = "picReplicaType";
            this.picReplicaType.Size = new System.Drawing.Size(75, 45);
            this.picReplicaType.TabIndex = 3;
            this.picReplicaType.TabStop = false;
            // 
            // ReplicaImageControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.picReplicaType);
            this.Name = "ReplicaImageControl";
            this.Size = new System.Drawing.Size(75, 75);
            ((System.ComponentModel.ISupportInitialize)(this.picReplicaType)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox picReplicaType;
    }
}
