using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogCommon.Columns;

namespace DRAVEVIO.Robotics.Paint.RobView.InternalPlugins
{
    partial class InternalLogGridForm
    {

        private System.ComponentModel.IContainer components = null;
        private InternalLogDataGridView dgvInternalLog;
        private SeverityImageColumn colSeverity;
        private GUILibrary.DataGrid.DataGridViewAutoFilterTextBoxColumn colTimestamp;
        private GUILibrary.DataGrid.DataGridViewAutoFilterTextBoxColumn colSource;
        private ToolStrip toolStrip;
        private ToolStripButton btnSaveLog;
        private ToolStripButton btnClearLog;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton btnShowLastMessage;
        private ToolStripButton chkShowDebugMsg;
        private ToolStripLabel lblNumberOfMessages;
        private MessageOnlyFirstLineColumn colMessage;

        private void InitializeComponent()
        {
            this.toolStrip = new ToolStrip();
            this.btnSaveLog = new ToolStripButton();
            this.btnClearLog = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.btnShowLastMessage = new ToolStripButton();
            this.chkShowDebugMsg = new ToolStripButton();
            this.lblNumberOfMessages = new ToolStripLabel();
            this.dgvInternalLog = new InternalLogDataGridView();
            this.colSeverity = new SeverityImageColumn();
            this.colTimestamp = new GUILibrary.DataGrid.DataGridViewAutoFilterTextBoxColumn();
            this.colSource = new GUILibrary.DataGrid.DataGridViewAutoFilterTextBoxColumn();
            this.colMessage = new MessageOnlyFirstLineColumn();

            DataGridViewCellStyle colCellStyle = new DataGridViewCellStyle();
            colCellStyle.Padding = new System.Windows.Forms.Padding(1, 1, 1, 0);


            this.toolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvInternalLog)).BeginInit();
            this.SuspendLayout();

            // toolStrip
            this.toolStrip.Items.AddRange(new ToolStripItem[] {
            this.btnSaveLog,
            this.btnClearLog,
            this.toolStripSeparator1,
            this.btnShowLastMessage,
            this.lblNumberOfMessages,
            this.chkShowDebugMsg});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(928, 25);
            this.toolStrip.TabIndex = 1;
            this.toolStrip.Text = "toolStrip1";

            // btnSaveLog
            this.btnSaveLog.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnSaveLog.Image = DRAVEVIO.Robotics.Paint.RobView.Properties.Resources.save32;
            this.btnSaveLog.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSaveLog.Name = "btnSaveLog";
            this.btnSaveLog.Size = new System.Drawing.Size(23, 22);
            this.btnSaveLog.Text = "Save log";
            this.btnSaveLog.Click += new System.EventHandler(this.btnSaveLog_Click);

            // btnClearLog
            this.btnClearLog.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnClearLog.Image = DRAVEVIO.Robotics.Paint.RobView.Properties.Resources.clear;
            this.btnClearLog.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnClearLog.Name = "btnClearLog";
            this.btnClearLog.Size = new System.Drawing.Size(23, 22);
            this.btnClearLog.Text = "Clear log";
            this.btnClearLog.Click += new System.EventHandler(this.btnClearLog_Click);

            // toolStripSeparator1
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);

            // btnShowLastMessage
            this.btnShowLastMessage.CheckOnClick = true;
            this.btnShowLastMessage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnShowLastMessage.Image = DRAVEVIO.Robotics.Paint.RobView.Properties.Resources.showLast;
            this.btnShowLastMessage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnShowLastMessage.Name = "btnShowLastMessage";
            this.btnShowLastMessage.Size = new System.Drawing.Size(23, 22);
            this.btnShowLastMessage.Text = "Show last Message";
            this.btnShowLastMessage.Click += new System.EventHandler(this.btnShowLastMessage_Click);

            // chkShowDebugMsg
            this.chkShowDebugMsg.Alignment = ToolStripItemAlignment.Right;
            this.chkShowDebugMsg.CheckOnClick = true;
            this.chkShowDebugMsg.Image = DRAVEVIO.Robotics.Paint.RobView.Properties.Resources.debug;
            this.chkShowDebugMsg.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.chkShowDebugMsg.Name = "chkShowDebugMsg";
            this.chkShowDebugMsg.Size = new System.Drawing.Size(136, 22);
            this.chkShowDebugMsg.Text = "Show debug Messages";
            this.chkShowDebugMsg.Click += new System.EventHandler(this.chkShowDebugMsg_click);

            // lblNumberOfMessages
            this.lblNumberOfMessages.Alignment = ToolStripItemAlignment.Right;
            this.lblNumberOfMessages.Name = "lblNumberOfMessages";
            this.lblNumberOfMessages.Padding = new System.Windows.Forms.Padding(25, 0, 0, 0);
            this.lblNumberOfMessages.Size = new System.Drawing.Size(90, 22);
            this.lblNumberOfMessages.Text = "# Messages";

            // dgvInternalLog
            this.dgvInternalLog.AllowUserToAddRows = false;
            this.dgvInternalLog.AllowUserToDeleteRows = false;
            this.dgvInternalLog.AllowUserToResizeRows = false;
            this.dgvInternalLog.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvInternalLog.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            this.dgvInternalLog.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvInternalLog.Columns.AddRange(new DataGridViewColumn[] {
            this.colSeverity,
            this.colTimestamp,
            this.colSource,
            this.colMessage});
            this.dgvInternalLog.Dock = DockStyle.Fill;
            this.dgvInternalLog.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.dgvInternalLog.Location = new System.Drawing.Point(0, 25);
            this.dgvInternalLog.MultiSelect = false;
            this.dgvInternalLog.Name = "dgvInternalLog";
            this.dgvInternalLog.RowHeadersVisible = false;
            this.dgvInternalLog.RowTemplate.DefaultCellStyle.SelectionBackColor = System.Drawing.Color.Transparent;
            this.dgvInternalLog.RowTemplate.DefaultCellStyle.Padding = new System.Windows.Forms.Padding(1, 1, 1, 0);
            this.dgvInternalLog.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvInternalLog.Size = new System.Drawing.Size(928, 432);
            this.dgvInternalLog.TabIndex = 0;

            // colSeverity
            this.colSeverity.DataPropertyName = "Severity";
            this.colSeverity.DefaultHeaderCellType = typeof(SeverityImageColumnHeader);
            this.colSeverity.DefaultCellStyle = colCellStyle;
            this.colSeverity.FillWeight = 10F;
            this.colSeverity.HeaderText = "Severity";
            this.colSeverity.Name = "colSeverity";
            this.colSeverity.ReadOnly = true;

            // colTimestamp
            this.colTimestamp.DataPropertyName = "Timestamp";
            DataGridViewCellStyle colCellStyle2 = new DataGridViewCellStyle();
            colCellStyle2.Format = "G";
            colCellStyle2.NullValue = null;
            colCellStyle2.Padding = new System.Windows.Forms.Padding(1, 1, 1, 0);
            this.colTimestamp.DefaultCellStyle = colCellStyle2;
            
            this.colTimestamp.FillWeight = 20F;
            this.colTimestamp.HeaderText = "Timestamp";
            this.colTimestamp.Name = "colTimestamp";
            this.colTimestamp.ReadOnly = true;

            // colSource
            this.colSource.DataPropertyName = "Source";
            this.colSource.DefaultCellStyle = colCellStyle;
            this.colSource.FillWeight = 30F;
            this.colSource.HeaderText = "Source";
            this.colSource.Name = "colSource";
            this.colSource.ReadOnly = true;

            // colMessage
            this.colMessage.DataPropertyName = "Message";
            this.colSource.DefaultCellStyle = colCellStyle;
            this.colMessage.HeaderText = "Message";
            this.colMessage.Name = "colMessage";
            this.colMessage.ReadOnly = true;
            // InternalLogGridForm
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(928, 457);
            this.Controls.Add(this.dgvInternalLog);
            this.Controls.Add(this.toolStrip);
            this.Name = "InternalLogGridForm";
            this.Text = "InternalLogGridForm";
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvInternalLog)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
