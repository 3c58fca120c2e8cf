namespace DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup
{
	partial class GlobalServerGroupControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.splitContainer3 = new System.Windows.Forms.SplitContainer();
			this.dgvServerInfo = new System.Windows.Forms.DataGridView();
			this.colRowServer = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colServerId = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colServerName = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.colDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dgvMappingTagInfo = new System.Windows.Forms.DataGridView();
			this.colRowTag = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colTagName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colSignal = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colServerId2 = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.colUpdateGroup = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.lvErrorMessages = new System.Windows.Forms.ListView();
			this.colSeverity = new System.Windows.Forms.ColumnHeader();
			this.colTable = new System.Windows.Forms.ColumnHeader();
			this.colErrorRow = new System.Windows.Forms.ColumnHeader();
			this.colErrorDescription = new System.Windows.Forms.ColumnHeader();
			this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
			this.signalTreeView1 = new DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup.GUI.SignalTreeView();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
			this.splitContainer3.Panel1.SuspendLayout();
			this.splitContainer3.Panel2.SuspendLayout();
			this.splitContainer3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvServerInfo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dgvMappingTagInfo)).BeginInit();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Panel1.Controls.Add(this.elementHost1);
			this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
			this.splitContainer1.Size = new System.Drawing.Size(1002, 657);
			this.splitContainer1.SplitterDistance = 238;
			this.splitContainer1.TabIndex = 0;
			// 
			// splitContainer2
			// 
			this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer2.Location = new System.Drawing.Point(0, 0);
			this.splitContainer2.Name = "splitContainer2";
			this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.splitContainer2.Panel1.Controls.Add(this.splitContainer3);
			this.splitContainer2.Panel2.Controls.Add(this.lvErrorMessages);
			this.splitContainer2.Size = new System.Drawing.Size(760, 657);
			this.splitContainer2.SplitterDistance = 584;
			this.splitContainer2.TabIndex = 1;
			// 
			// splitContainer3
			// 
			this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer3.Location = new System.Drawing.Point(0, 0);
			this.splitContainer3.Name = "splitContainer3";
			this.splitContainer3.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.splitContainer3.Panel1.Controls.Add(this.dgvServerInfo);
			this.splitContainer3.Panel2.Controls.Add(this.dgvMappingTagInfo);
			this.splitContainer3.Size = new System.Drawing.Size(760, 584);
			this.splitContainer3.SplitterDistance = 146;
			this.splitContainer3.TabIndex = 1;
			// 
			// dgvServerInfo
			// 
			this.dgvServerInfo.AllowUserToOrderColumns = true;
			this.dgvServerInfo.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
			this.dgvServerInfo.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvServerInfo.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.colRowServer,
			this.colServerId,
			this.colServerName,
			this.colDescription});
			this.dgvServerInfo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgvServerInfo.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
			this.dgvServerInfo.Location = new System.Drawing.Point(0, 0);
			this.dgvServerInfo.Name = "dgvServerInfo";
			this.dgvServerInfo.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dgvServerInfo.Size = new System.Drawing.Size(760, 146);
			this.dgvServerInfo.TabIndex = 0;
			this.dgvServerInfo.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dgvServerInfo_CellBeginEdit);
			this.dgvServerInfo.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvServerInfo_CellEndEdit);
			this.dgvServerInfo.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvServerInfo_CellValueChanged);
			this.dgvServerInfo.CurrentCellDirtyStateChanged += new System.EventHandler(this.dgvServerInfo_CurrentCellDirtyStateChanged);
			this.dgvServerInfo.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgvServerInfo_DataError);
			this.dgvServerInfo.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dgvServerInfo_RowsRemoved);
			// 
			// colRowServer
			// 
			this.colRowServer.HeaderText = "Row";
			this.colRowServer.Name = "colRowServer";
			this.colRowServer.ReadOnly = true;
			this.colRowServer.Width = 40;
			// 
			// colServerId
			// 
			this.colServerId.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.colServerId.HeaderText = "Server Id";
			this.colServerId.Name = "colServerId";
			// 
			// colServerName
			// 
			this.colServerName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.colServerName.HeaderText = "Server Name";
			this.colServerName.Name = "colServerName";
			// 
			// colDescription
			// 
			this.colDescription.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.colDescription.HeaderText = "Description";
			this.colDescription.Name = "colDescription";
			this.colDescription.ReadOnly = true;
			this.colDescription.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.colDescription.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// dgvMappingTagInfo
			// 
			this.dgvMappingTagInfo.AllowUserToOrderColumns = true;
			this.dgvMappingTagInfo.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
			this.dgvMappingTagInfo.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvMappingTagInfo.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.colRowTag,
			this.colTagName,
			this.colSignal,
			this.colServerId2,
			this.colUpdateGroup});
			this.dgvMappingTagInfo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgvMappingTagInfo.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
			this.dgvMappingTagInfo.Location = new System.Drawing.Point(0, 0);
			this.dgvMappingTagInfo.Name = "dgvMappingTagInfo";
			this.dgvMappingTagInfo.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dgvMappingTagInfo.Size = new System.Drawing.Size(760, 434);
			this.dgvMappingTagInfo.TabIndex = 0;
			this.dgvMappingTagInfo.CurrentCellDirtyStateChanged += new System.EventHandler(this.dgvMappingTagInfo_CurrentCellDirtyStateChanged);
			this.dgvMappingTagInfo.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgvMappingTagInfo_DataError);
			this.dgvMappingTagInfo.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dgvMappingTagInfo_RowsRemoved);
			// 
			// colRowTag
			// 
			this.colRowTag.HeaderText = "Row";
			this.colRowTag.Name = "colRowTag";
			this.colRowTag.ReadOnly = true;
			this.colRowTag.Width = 40;
			// 
			// colTagName
			// 
			this.colTagName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.colTagName.HeaderText = "Tag Name";
			this.colTagName.Name = "colTagName";
			// 
			// colSignal
			// 
			this.colSignal.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.colSignal.HeaderText = "Signal";
			this.colSignal.Name = "colSignal";
			// 
			// colServerId2
			// 
			this.colServerId2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.colServerId2.HeaderText = "Server Id";
			this.colServerId2.Name = "colServerId2";
			// 
			// colUpdateGroup
			// 
			this.colUpdateGroup.HeaderText = "Update Group";
			this.colUpdateGroup.Name = "colUpdateGroup";
			// 
			// lvErrorMessages
			// 
			this.lvErrorMessages.Activation = System.Windows.Forms.ItemActivation.OneClick;
			this.lvErrorMessages.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.colSeverity,
			this.colTable,
			this.colErrorRow,
			this.colErrorDescription});
			this.lvErrorMessages.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvErrorMessages.FullRowSelect = true;
			this.lvErrorMessages.GridLines = true;
			this.lvErrorMessages.Location = new System.Drawing.Point(0, 0);
			this.lvErrorMessages.MultiSelect = false;
			this.lvErrorMessages.Name = "lvErrorMessages";
			this.lvErrorMessages.Size = new System.Drawing.Size(760, 69);
			this.lvErrorMessages.TabIndex = 1;
			this.lvErrorMessages.UseCompatibleStateImageBehavior = false;
			this.lvErrorMessages.View = System.Windows.Forms.View.Details;
			this.lvErrorMessages.SelectedIndexChanged += new System.EventHandler(this.lvErrorMessages_SelectedIndexChanged);
			// 
			// colSeverity
			// 
			this.colSeverity.Text = "Severity";
			this.colSeverity.Width = 80;
			// 
			// colTable
			// 
			this.colTable.Text = "Table";
			this.colTable.Width = 100;
			// 
			// colErrorRow
			// 
			this.colErrorRow.Text = "Row";
			this.colErrorRow.Width = 40;
			// 
			// colErrorDescription
			// 
			this.colErrorDescription.Text = "Error Description";
			this.colErrorDescription.Width = 1000;
			// 
			// elementHost1
			// 
			this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.elementHost1.Location = new System.Drawing.Point(0, 0);
			this.elementHost1.Name = "elementHost1";
			this.elementHost1.Size = new System.Drawing.Size(238, 657);
			this.elementHost1.TabIndex = 0;
			this.elementHost1.Text = "elementHost1";
			this.elementHost1.Child = this.signalTreeView1;
			// 
			// GlobalServerGroupControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer1);
			this.Name = "GlobalServerGroupControl";
			this.Size = new System.Drawing.Size(1002, 657);
			this.Load += new System.EventHandler(this.GlobalServerGroupControl_Load);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
			this.splitContainer2.ResumeLayout(false);
			this.splitContainer3.Panel1.ResumeLayout(false);
			this.splitContainer3.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
			this.splitContainer3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgvServerInfo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dgvMappingTagInfo)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.SplitContainer splitContainer2;
		private System.Windows.Forms.DataGridView dgvServerInfo;
		private System.Windows.Forms.DataGridView dgvMappingTagInfo;
		private System.Windows.Forms.Integration.ElementHost elementHost1;
		private DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup.GUI.SignalTreeView signalTreeView1;
		private System.Windows.Forms.SplitContainer splitContainer3;
		private System.Windows.Forms.ListView lvErrorMessages;
		private System.Windows.Forms.ColumnHeader colSeverity;
		private System.Windows.Forms.ColumnHeader colTable;
		private System.Windows.Forms.ColumnHeader colErrorRow;
		private System.Windows.Forms.ColumnHeader colErrorDescription;
		private System.Windows.Forms.DataGridViewTextBoxColumn colRowServer;
		private System.Windows.Forms.DataGridViewTextBoxColumn colServerId;
		private System.Windows.Forms.DataGridViewComboBoxColumn colServerName;
		private System.Windows.Forms.DataGridViewTextBoxColumn colDescription;
		private System.Windows.Forms.DataGridViewTextBoxColumn colRowTag;
		private System.Windows.Forms.DataGridViewTextBoxColumn colTagName;
		private System.Windows.Forms.DataGridViewTextBoxColumn colSignal;
		private System.Windows.Forms.DataGridViewComboBoxColumn colServerId2;
		private System.Windows.Forms.DataGridViewComboBoxColumn colUpdateGroup;
	}
}
