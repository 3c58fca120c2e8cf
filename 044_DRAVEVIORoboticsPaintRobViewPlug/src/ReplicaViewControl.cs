/*
 * Shows the temporary storage files of one replica in a grid, lets the user tick rows, and
 * publishes or discards the ticked files through RobViewTempStorage.Current. Databind must run
 * before any cell edit, because the change handler and OnFilesSelected read m_replica. A click on
 * the Sync column flips its value, and MouseUp commits any pending edit. CellValueChanged then
 * updates the Publish button, copies the Notification tick into the file object in the hidden tag
 * column, and raises FilesSelected with the ticked files and the replica's machine. After
 * publishing, the table is rebuilt from TableFactory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool.Properties;
using DRAVEVIO.Robotics.Paint.RobView.Replica.TempStorage;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool
{
    /// <summary>
    /// This component is meant to be used for one replica table.
    /// It includes a DataGridView, which is data bound to the content fo one
    /// replica.
    /// </summary>
    public class ReplicaViewControl : UserControl
    {
        /// <summary>
        /// Selection changed event for ITempStorageFiles
        /// </summary>
        public event EventHandler<FilesSelectedEventArgs> FilesSelected;


        /// <summary>
        /// Set only by Databind and null before it; a cell change before binding dereferences it in
        /// CellValueChanged.
        /// </summary>
        IReplica m_replica;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnPublish;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colSync;
        private System.Windows.Forms.DataGridViewTextBoxColumn colName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPath;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDescription;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colNotify;
        /// <summary>
        /// Hidden column whose cells hold each row's ITempStorageFile object, read by
        /// GetSelectedFiles and by the Notification handler.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn colTag;


        /// <summary>
        /// Constructor
        /// </summary>
        public ReplicaViewControl() : base()
        {
            InitializeComponent();
            dataGridView.CellValueChanged += 
                new DataGridViewCellEventHandler(dataGridView_CellValueChanged);

            dataGridView.CellClick +=
                new DataGridViewCellEventHandler(dataGridView_CellClick);

            // EndEdit on mouse release commits a check box value still in edit mode, so
            // CellValueChanged runs without waiting for the cell to lose focus.
            dataGridView.MouseUp += 
                new System.Windows.Forms.MouseEventHandler(dataGridView_MouseUp);
        }

        /// <summary>
        /// Publish the selected items to their master copy
        /// </summary>
        public void PublishSelected()
        {
            // The selection is read from the grid's Sync cells at call time.
            foreach (ITempStorageFile file in GetSelectedFiles())
            {
                RobViewTempStorage.Current.Publish(file.ReplicaId, file.Path);
            }

            // The refresh is queued on the UI thread rather than run inline; from the button it
            // follows a direct RefreshTable, so the table is rebuilt twice.
            BeginInvoke(
                new MethodInvoker(() => { RefreshTable(); }));
        }

        /// <summary>
        /// Delete all selected items, discrading work / removing from storage
        /// </summary>
        internal void DeleteSelected()
        {
            // Unlike PublishSelected, no table refresh follows.
            foreach (ITempStorageFile file in GetSelectedFiles())
            {
                RobViewTempStorage.Current.DiscardWork(file.ReplicaId, file.Path);
            }
        }

        void dataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Row index -1 is the column header, which holds no file.
            if(e.RowIndex == -1)
            {
                return;
            }

            if( dataGridView.Columns[e.ColumnIndex].Name == "colSync")
            {
                // The cell must hold a bool, since the cast throws on null or DBNull.
                dataGridView[e.ColumnIndex, e.RowIndex].Value = !(bool)(dataGridView[e.ColumnIndex, e.RowIndex].Value);
            }
        }

        void dataGridView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            dataGridView.EndEdit();
        }

        void dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if( e.RowIndex == -1)
            {
                return;
            }

            // A change in colSync disables Publish first, then re-enables it only when the file service
            // is online and at least one row is checked; other columns leave it as it is.
            if (dataGridView.Columns[e.ColumnIndex].Name == "colSync")
                btnPublish.Enabled = false;

            if (m_replica.GetFileServiceState() == FileServiceState.Online && dataGridView.Columns[e.ColumnIndex].Name == "colSync")
            {
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    // The loop does not stop at the first ticked row; with rows ticked false,
                    // true, true, Enabled is set true and Refresh runs twice.
                    if ((bool)row.Cells["colSync"].Value == true)
                    {
                        btnPublish.Enabled = true;
                        dataGridView.Refresh();
                    }
                }
            }

            if (dataGridView.Columns[e.ColumnIndex].Name == "colNotify")
            {
                // A missing tag object or a non-bool cell throws here, and the error is logged
                // instead of propagated.
                try
                {
                    ((ITempStorageFile)dataGridView["colTag", e.RowIndex].Value).NotifyOnReplicaOnline 
                        = (bool)dataGridView[e.ColumnIndex, e.RowIndex].Value;
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                }
            }
            

            // Raised after a change in any column, not only Sync.
            OnFilesSelected();
        }

        private void OnFilesSelected()
        {
            // With no subscribers, the selection list is not built.
            if (FilesSelected != null)
            {
                List<ITempStorageFile> selectedFiles = GetSelectedFiles();

                FilesSelected(this, new FilesSelectedEventArgs(selectedFiles, m_replica.Machine));
            }
        }

        private List<ITempStorageFile> GetSelectedFiles()
        {
            List<ITempStorageFile> selectedFiles = new List<ITempStorageFile>();

            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                // Rows whose tag is not an ITempStorageFile are left out even when ticked.
                if ((bool)row.Cells["colSync"].Value == true)
                {
                    var x = row.Cells["colTag"].Value as ITempStorageFile;

                    if (x != null)
                    {

                        selectedFiles.Add(x);
                    }
                }
            }

            return selectedFiles;
        }

        /// <summary>
        /// Databind <see cref="IReplica"/> to the table
        /// </summary>
        /// <param name="replica"></param>
        internal void Databind(IReplica replica)
        {
            m_replica = replica;

            RefreshTable();
        }

        internal void RefreshTable()
        {
            // The column DataPropertyNames Sync, Name, Path, Description, NotifyOnReplicaOnline
            // and Tag must match the returned table for the cells to fill.
            dataGridView.DataSource = TableFactory.GetTable(m_replica);
        }

        void btnPublish_Click(object sender, EventArgs e)
        {
            PublishSelected();
            RefreshTable();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The Publish button starts hidden, and this class only ever toggles its Enabled state.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.colSync = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colNotify = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colTag = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnPublish = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colSync,
            this.colName,
            this.colPath,
            this.colDescription,
            this.colNotify,
            this.colTag});
            this.dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView.Location = new System.Drawing.Point(0, 0);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.Size = new System.Drawing.Size(703, 411);
            this.dataGridView.TabIndex = 1;
            // 
            // colSync
            // 
            this.colSync.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.colSync.DataPropertyName = "Sync";
            this.colSync.HeaderText = "Publish";
            this.colSync.Name = "colSync";
            this.colSync.Width = 47;
            // 
            // colName
            // 
            this.colName.DataPropertyName = "Name";
            this.colName.FillWeight = 80F;
            this.colName.HeaderText = "Name";
            this.colName.Name = "colName";
            this.colName.ReadOnly = true;
            // 
            // colPath
            // 
            this.colPath.DataPropertyName = "Path";
            this.colPath.FillWeight = 70F;
            this.colPath.HeaderText = "Path";
            this.colPath.Name = "colPath";
            this.colPath.ReadOnly = true;
            // 
            // colDescription
            // 
            this.colDescription.DataPropertyName = "Description";
            this.colDescription.HeaderText = "Description";
            this.colDescription.Name = "colDescription";
            this.colDescription.ReadOnly = true;
            // 
            // colNotify
            // 
            this.colNotify.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.colNotify.DataPropertyName = "NotifyOnReplicaOnline";
            this.colNotify.HeaderText = "Notification";
            this.colNotify.Name = "colNotify";
            this.colNotify.Width = 66;
            // 
            // colTag
            // 
            this.colTag.DataPropertyName = "Tag";
            this.colTag.HeaderText = "tag";
            this.colTag.Name = "colTag";
            this.colTag.Visible = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnPublish);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 411);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(703, 36);
            this.panel1.TabIndex = 2;
            // 
            // btnPublish
            // 
            this.btnPublish.AutoSize = true;
            this.btnPublish.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnPublish.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F);
            this.btnPublish.Image = Resources.publish24;
            this.btnPublish.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnPublish.Location = new System.Drawing.Point(3, 3);
            this.btnPublish.Name = "btnPublish";
            this.btnPublish.Size = new System.Drawing.Size(141, 30);
            this.btnPublish.TabIndex = 0;
            this.btnPublish.Text = "Publish selected";
            this.btnPublish.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnPublish.UseVisualStyleBackColor = true;
            this.btnPublish.Visible = false;
            this.btnPublish.Click += new System.EventHandler(this.btnPublish_Click);
            // 
            // ReplicaViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.panel1);
            this.Name = "ReplicaViewControl";
            this.Size = new System.Drawing.Size(703, 447);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
