namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessStatus
{
    partial class IPSBrushControl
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
            if ( disposing )
            {
                RemoveEvent();
            }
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
            picIPS = new DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessStatus.ImageWithOverlay();
            lblBrushTableText = new System.Windows.Forms.Label();
            lblBrushNumText = new System.Windows.Forms.Label();
            lblBrushTable = new System.Windows.Forms.Label();
            lblBrushNumber = new System.Windows.Forms.Label();
            toolTip = new System.Windows.Forms.ToolTip( components );
            ( (System.ComponentModel.ISupportInitialize)( picIPS ) ).BeginInit();
            SuspendLayout();
            // 
            // picIPS
            // 
            picIPS.Cursor = System.Windows.Forms.Cursors.Hand;
            picIPS.Image = global::DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessStatus.Properties.Resources.Applicator;
            picIPS.InitialImage = null;
            picIPS.Location = new System.Drawing.Point( 0, 0 );
            picIPS.Name = "picIPS";
            picIPS.OverlayImage = null;
            picIPS.Size = new System.Drawing.Size( 48, 48 );
            picIPS.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            picIPS.TabIndex = 0;
            picIPS.TabStop = false;
            picIPS.DoubleClick += new System.EventHandler( picIPS_DoubleClick );
            // 
            // lblBrushTableText
            // 
            lblBrushTableText.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right ) ) );
            lblBrushTableText.AutoSize = true;
            lblBrushTableText.Location = new System.Drawing.Point( 53, 4 );
            lblBrushTableText.Name = "lblBrushTableText";
            lblBrushTableText.Size = new System.Drawing.Size( 63, 13 );
            lblBrushTableText.TabIndex = 1;
            lblBrushTableText.Text = "Brush table:";
            // 
            // lblBrushNumText
            // 
            lblBrushNumText.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right ) ) );
            lblBrushNumText.AutoSize = true;
            lblBrushNumText.Location = new System.Drawing.Point( 53, 29 );
            lblBrushNumText.Name = "lblBrushNumText";
            lblBrushNumText.Size = new System.Drawing.Size( 75, 13 );
            lblBrushNumText.TabIndex = 2;
            lblBrushNumText.Text = "Brush number:";
            // 
            // lblBrushTable
            // 
            lblBrushTable.AutoSize = true;
            lblBrushTable.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            lblBrushTable.Location = new System.Drawing.Point( 135, 4 );
            lblBrushTable.Name = "lblBrushTable";
            lblBrushTable.Size = new System.Drawing.Size( 14, 13 );
            lblBrushTable.TabIndex = 3;
            lblBrushTable.Text = "0";
            // 
            // lblBrushNumber
            // 
            lblBrushNumber.AutoSize = true;
            lblBrushNumber.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            lblBrushNumber.Location = new System.Drawing.Point( 135, 29 );
            lblBrushNumber.Name = "lblBrushNumber";
            lblBrushNumber.Size = new System.Drawing.Size( 14, 13 );
            lblBrushNumber.TabIndex = 4;
            lblBrushNumber.Text = "0";
            // 
            // IPSBrushControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add( lblBrushNumber );
            Controls.Add( lblBrushTable );
            Controls.Add( lblBrushNumText );
            Controls.Add( lblBrushTableText );
            Controls.Add( picIPS );
            Name = "IPSBrushControl";
            Size = new System.Drawing.Size( 241, 49 );
            ( (System.ComponentModel.ISupportInitialize)( picIPS ) ).EndInit();
            ResumeLayout( false );
            PerformLayout();
        }

        #endregion

        private ImageWithOverlay picIPS;
        private System.Windows.Forms.Label lblBrushTableText;
        private System.Windows.Forms.Label lblBrushNumText;
        private System.Windows.Forms.Label lblBrushTable;
        private System.Windows.Forms.Label lblBrushNumber;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
