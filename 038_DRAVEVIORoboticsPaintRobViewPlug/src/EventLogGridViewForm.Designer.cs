using System.ComponentModel;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogCommon;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogGridView
{
	partial class EventLogGridViewForm
	{
		/// <summary>
		/// Variable needed by plugin class.
		/// </summary>
		private IContainer components;

		#region Component Designer generated code

		/// <summary>
		/// Required method for designer support.
		/// DO NOT change contents because this code may be regenerated
		/// by the code generator.
		/// </summary>
		private void InitializeComponent()
		{
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.components = new System.ComponentModel.Container();
            this.tsSupress = new System.Windows.Forms.ToolStripButton();
            this.tsbtnRead = new System.Windows.Forms.ToolStripButton();
            this.tsbtnExtract = new System.Windows.Forms.ToolStripButton();
            this.tsbtnSyncClocks = new System.Windows.Forms.ToolStripButton();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.pnlMain = new System.Windows.Forms.SplitContainer();
            this.dgvEventLog = new DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogCommon.DravevioDataGridView();
            this.eventLogMessageBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.eventLogTDSBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.eventLogTDS = new DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogCommon.EventLogTDS();
            this.webControl = new DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogGridView.EventLogMessageWebControl();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuCustomize = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.dgvEventLog)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.eventLogMessageBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.eventLogTDSBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.eventLogTDS)).BeginInit();
            this.SuspendLayout();
            this.contextMenu.SuspendLayout();
            this.pnlMain.Panel1.SuspendLayout();
            this.pnlMain.Panel2.SuspendLayout();
            this.pnlMain.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbtnRead,
            this.tsSupress,
            this.tsbtnExtract,
            this.tsbtnSyncClocks});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(1287, 25);
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "toolStrip1";
            // 
            // tsSupress
            // 
            this.tsSupress.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsSupress.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogGridView.Properties.Resources.media_pause32;
            this.tsSupress.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsSupress.Name = "tsSupress";
            this.tsSupress.Size = new System.Drawing.Size(23, 22);
            this.tsSupress.Text = "Supress new";
            this.tsSupress.Click += new System.EventHandler(this.tsSupress_Click);
            // 
            // tsbtnSyncClocks
            // 
            this.tsbtnSyncClocks.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText;
            this.tsbtnSyncClocks.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogGridView.Properties.Resources.clock_refresh32;
            this.tsbtnSyncClocks.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbtnSyncClocks.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnSyncClocks.Name = "tsbtnSyncClocks";
            this.tsbtnSyncClocks.Size = new System.Drawing.Size(23, 22);
            this.tsbtnSyncClocks.Text = "Synchronize Controller Clocks";
            this.tsbtnSyncClocks.Click += new System.EventHandler(this.btnSyncClocks_Click);
            // 
            // tsbtnRead
            // 
            this.tsbtnRead.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtnRead.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogGridView.Properties.Resources.scroll_ok32;
            this.tsbtnRead.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnRead.Name = "tsbtnRead";
            this.tsbtnRead.Size = new System.Drawing.Size(23, 22);
            this.tsbtnRead.Text = "Mark as Read";
            this.tsbtnRead.Click += new System.EventHandler(this.tsbtnRead_Click);
            // 
            // tsbtnExtract
            // 
            this.tsbtnExtract.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtnExtract.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogGridView.Properties.Resources.save_as32;
            this.tsbtnExtract.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnExtract.Name = "tsbtnExtract";
            this.tsbtnExtract.Size = new System.Drawing.Size(23, 22);
            this.tsbtnExtract.Text = "Save to file";
            this.tsbtnExtract.Click += new System.EventHandler(this.tsbtnExtract_Click);
            // 
            // pnlMain
            // 
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 25);
            this.pnlMain.Name = "pnlMain";
            // 
            // pnlMain.Panel1
            // 
            this.pnlMain.Panel1.Controls.Add(this.dgvEventLog);
            // 
            // pnlMain.Panel2
            // 
            this.pnlMain.Panel2.Controls.Add(this.webControl);
            this.pnlMain.Size = new System.Drawing.Size(1081, 688);
            this.pnlMain.SplitterDistance = 793;
            this.pnlMain.TabIndex = 3;
            // 
            // dgvEventLog
            // 
            this.dgvEventLog.AllowUserToAddRows = false;
            this.dgvEventLog.AllowUserToDeleteRows = false;
            this.dgvEventLog.AllowUserToResizeRows = false;
            this.dgvEventLog.AutoGenerateColumns = false;
            this.dgvEventLog.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvEventLog.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvEventLog.ContextMenuStrip = this.contextMenu;
            this.dgvEventLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvEventLog.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dgvEventLog.Location = new System.Drawing.Point(0, 25);
            this.dgvEventLog.MultiSelect = false;
            this.dgvEventLog.Name = "dgvEventLog";
            this.dgvEventLog.ReadOnly = true;
            this.dgvEventLog.RowHeadersVisible = false;
            this.dgvEventLog.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvEventLog.Size = new System.Drawing.Size(1008, 694);
            this.dgvEventLog.TabIndex = 1;
            // 
            // eventLogMessageBindingSource
            // 
            this.eventLogMessageBindingSource.DataSource = this.eventLogTDSBindingSource;
            this.eventLogMessageBindingSource.DataMember = "EventLogMessage";
            // 
            // eventLogTDSBindingSource
            // 
            this.eventLogTDSBindingSource.DataSource = this.eventLogTDS;
            this.eventLogTDSBindingSource.Position = 0;
            // 
            // eventLogTDS
            // 
            this.eventLogTDS.DataSetName = "EventLogTDS";
            this.eventLogTDS.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // webControl
            // 
            this.webControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webControl.Location = new System.Drawing.Point(1008, 25);
            this.webControl.Name = "webControl";
            this.webControl.Size = new System.Drawing.Size(279, 694);
            this.webControl.TabIndex = 2;
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuCustomize});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(124, 26);
            // 
            // mnuCustomize
            // 
            this.mnuCustomize.Name = "mnuCustomize";
            this.mnuCustomize.Size = new System.Drawing.Size(123, 22);
            this.mnuCustomize.Text = "Customize";
            this.mnuCustomize.Click += new System.EventHandler(this.mnuCustomize_Click);
            // 
            // EventLogGridViewForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 700);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.pnlMain);
            this.Name = "EventLogGridViewForm";
            this.Text = "EventLogGridViewForm";
            ((System.ComponentModel.ISupportInitialize)(this.dgvEventLog)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.eventLogMessageBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.eventLogTDSBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.eventLogTDS)).EndInit();
            this.pnlMain.Panel1.ResumeLayout(false);
            this.pnlMain.Panel2.ResumeLayout(false);
            this.pnlMain.ResumeLayout(false);
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		private System.Windows.Forms.ToolStrip toolStrip;
		private EventLogCommon.DravevioDataGridView dgvEventLog;
		private BindingSource eventLogMessageBindingSource;
		private BindingSource eventLogTDSBindingSource;
		private EventLogTDS eventLogTDS;
		private EventLogMessageWebControl webControl;
		private System.Windows.Forms.SplitContainer pnlMain;
		private System.Windows.Forms.ToolStripButton tsSupress;
		private System.Windows.Forms.ToolStripButton tsbtnRead;
		private System.Windows.Forms.ToolStripButton tsbtnExtract;
		private System.Windows.Forms.ToolStripButton tsbtnSyncClocks;
		private System.Windows.Forms.ContextMenuStrip contextMenu;
		private System.Windows.Forms.ToolStripMenuItem mnuCustomize;
	}
}
