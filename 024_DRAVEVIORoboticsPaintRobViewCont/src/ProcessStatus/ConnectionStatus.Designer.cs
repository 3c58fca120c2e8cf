namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessStatus
{
    partial class ConnectionStatus
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            if( _processStatus != null)
            {
                _processStatus.ConnectionModeChanged -= new System.EventHandler<PluginAPI.Process.Paint.ProcessStatusEventArgs>( m_processStatus_ConnectionModeChanged );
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
            picConnection = new System.Windows.Forms.PictureBox();
            lblConnectionText = new System.Windows.Forms.Label();
            toolTip = new System.Windows.Forms.ToolTip( components );
            ( (System.ComponentModel.ISupportInitialize)( picConnection ) ).BeginInit();
            SuspendLayout();
            // 
            // picConnection
            // 
            picConnection.Location = new System.Drawing.Point( 38, 0 );
            picConnection.BackColor = System.Drawing.Color.Transparent;
            picConnection.Name = "picConnection";
            picConnection.Size = new System.Drawing.Size( 48, 48 );
            picConnection.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            picConnection.TabIndex = 0;
            picConnection.TabStop = false;
            // 
            // lblConnectionText
            // 
            lblConnectionText.Location = new System.Drawing.Point(3, 67);
            lblConnectionText.Name = "lblConnectionText";
            lblConnectionText.Size = new System.Drawing.Size(118, 110);
            lblConnectionText.TabIndex = 1;
            lblConnectionText.BackColor = System.Drawing.Color.Transparent;
            // 
            // ConnectionStatus
            // 
            AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.SystemColors.Control;
            Controls.Add( lblConnectionText );
            Controls.Add( picConnection );
            Name = "ConnectionStatus";
            Size = new System.Drawing.Size( 125, 177 );
            ( (System.ComponentModel.ISupportInitialize)( picConnection ) ).EndInit();
            ResumeLayout( false );
        }

        #endregion

        private System.Windows.Forms.PictureBox picConnection;
        private System.Windows.Forms.Label lblConnectionText;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
