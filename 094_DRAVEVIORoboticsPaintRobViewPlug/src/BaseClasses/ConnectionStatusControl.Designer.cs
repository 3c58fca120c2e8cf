using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses
{
    public partial class ConnectionStatusControl
    {
        private System.ComponentModel.IContainer components = null;
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support 
        /// </summary>

        private void InitializeComponent()
        {
            this.lblConnectionText = new System.Windows.Forms.Label();
            this.lblOperatorLog = new System.Windows.Forms.Label();
            this.lblPlantConection = new System.Windows.Forms.Label();
            this.btnPlantOrOperation = new System.Windows.Forms.Button();
            this.btnOperatorLog = new System.Windows.Forms.Button();
            this.picMachine = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.picMachine)).BeginInit();
            this.SuspendLayout();
            // 
            // lblConnectionText
            // 
            this.lblConnectionText.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.lblConnectionText.Location = new System.Drawing.Point(131, 4);
            this.lblConnectionText.Name = "lblConnectionText";
            this.lblConnectionText.Size = new System.Drawing.Size(410, 120);
            this.lblConnectionText.TabIndex = 1;
            this.lblConnectionText.Text = "label1";
            // 
            // lblOperatorLog
            // 
            this.lblOperatorLog.AutoSize = true;
            this.lblOperatorLog.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.lblOperatorLog.Location = new System.Drawing.Point(21, 136);
            this.lblOperatorLog.Name = "lblOperatorLog";
            this.lblOperatorLog.Size = new System.Drawing.Size(375, 18);
            this.lblOperatorLog.TabIndex = 3;
            this.lblOperatorLog.Text = "Check log for error messages or info about the problem";
            // 
            // lblPlantConection
            // 
            this.lblPlantConection.AutoSize = true;
            this.lblPlantConection.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.lblPlantConection.Location = new System.Drawing.Point(146, 248);
            this.lblPlantConection.Name = "lblPlantConection";
            this.lblPlantConection.Size = new System.Drawing.Size(359, 18);
            this.lblPlantConection.TabIndex = 5;
            this.lblPlantConection.Text = "Check connection status of controller, IPS and server";
            // 
            // btnPlantOrOperation
            // 
            this.btnPlantOrOperation.Image = global::DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Properties.Resources.environment;
            this.btnPlantOrOperation.Location = new System.Drawing.Point(24, 195);
            this.btnPlantOrOperation.Name = "btnPlantOrOperation";
            this.btnPlantOrOperation.Size = new System.Drawing.Size(100, 100);
            this.btnPlantOrOperation.TabIndex = 4;
            this.btnPlantOrOperation.Text = "Connection status";
            this.btnPlantOrOperation.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnPlantOrOperation.UseVisualStyleBackColor = true;
            this.btnPlantOrOperation.Click += new System.EventHandler(this.btnConnectionStatus_Click);
            // 
            // btnOperatorLog
            // 
            this.btnOperatorLog.Image = global::DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Properties.Resources.user_message;
            this.btnOperatorLog.Location = new System.Drawing.Point(425, 127);
            this.btnOperatorLog.Name = "btnOperatorLog";
            this.btnOperatorLog.Size = new System.Drawing.Size(100, 92);
            this.btnOperatorLog.TabIndex = 2;
            this.btnOperatorLog.Text = "Operator log";
            this.btnOperatorLog.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnOperatorLog.UseVisualStyleBackColor = true;
            this.btnOperatorLog.Click += new System.EventHandler(this.btnOperatorLog_Click);
            // 
            // picMachine
            // 
            this.picMachine.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.picMachine.Location = new System.Drawing.Point(4, 4);
            this.picMachine.Name = "picMachine";
            this.picMachine.Size = new System.Drawing.Size(120, 120);
            this.picMachine.TabIndex = 0;
            this.picMachine.TabStop = false;
            // 
            // ConnectionStatusControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblPlantConection);
            this.Controls.Add(this.btnPlantOrOperation);
            this.Controls.Add(this.lblOperatorLog);
            this.Controls.Add(this.btnOperatorLog);
            this.Controls.Add(this.lblConnectionText);
            this.Controls.Add(this.picMachine);
            this.Name = "ConnectionStatusControl";
            this.Size = new System.Drawing.Size(541, 303);
            ((System.ComponentModel.ISupportInitialize)(this.picMachine)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.PictureBox picMachine;
        private System.Windows.Forms.Label lblConnectionText;
        private System.Windows.Forms.Button btnOperatorLog;
        private System.Windows.Forms.Label lblOperatorLog;
        private System.Windows.Forms.Label lblPlantConection;
        private System.Windows.Forms.Button btnPlantOrOperation;


    }
}
