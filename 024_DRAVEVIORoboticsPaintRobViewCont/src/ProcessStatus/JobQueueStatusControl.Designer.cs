namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessStatus
{
    partial class JobQueueStatusControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && (components != null) )
            {
                components.Dispose();
            }
            RemoveEvent();
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            lblProgram = new System.Windows.Forms.Label();
            lblMaterial = new System.Windows.Forms.Label();
            toolTip = new System.Windows.Forms.ToolTip( components );
            SuspendLayout();
            // 
            // lblProgram
            // 
            lblProgram.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right ) ) );
            lblProgram.AutoEllipsis = true;
            lblProgram.AutoSize = true;
            lblProgram.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            lblProgram.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            lblProgram.Location = new System.Drawing.Point( 3, 5 );
            lblProgram.Name = "lblProgram";
            lblProgram.Size = new System.Drawing.Size( 0, 13 );
            lblProgram.TabIndex = 3;
            // 
            // lblMaterial
            // 
            lblMaterial.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right ) ) );
            lblMaterial.AutoEllipsis = true;
            lblMaterial.AutoSize = true;
            lblMaterial.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            lblMaterial.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            lblMaterial.Location = new System.Drawing.Point( 3, 33 );
            lblMaterial.Name = "lblMaterial";
            lblMaterial.Size = new System.Drawing.Size( 0, 13 );
            lblMaterial.TabIndex = 4;
            // 
            // JobQueueStatusControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add( lblMaterial );
            Controls.Add( lblProgram );
            Name = "JobQueueStatusControl";
            Size = new System.Drawing.Size( 225, 50 );
            ResumeLayout( false );
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblProgram;
        private System.Windows.Forms.Label lblMaterial;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
