using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache;
using DRAVEVIO.Robotics.Paint.Log;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.Replica;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView
{
    [PluginInfo(Name = "Replica Status", Category = "System Tools", MenuIconResource = "Resources.Bitmap.replica24.png", CreationData = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes.CreationData.BuiltIn)]
	public class ReplicaStatus : PluginBase
    {
		/// <summary>
		/// Rows raised while the form is hidden wait here until OnShown adds them to the log grid.
		/// AddRow and OnShown both use this queue under a lock on it.
		/// </summary>
		private Queue<InternalPlugins.ReplicaRow> _replicaRows = new Queue<InternalPlugins.ReplicaRow>();
        private DataGridViewCellStyle m_PUTCellStyle = new DataGridViewCellStyle();
        private DataGridViewCellStyle m_GETCellStyle = new DataGridViewCellStyle();
        private DataGridViewCellStyle m_DELCellStyle = new DataGridViewCellStyle();
        private DataGridViewCellStyle m_CACHECellStyle = new DataGridViewCellStyle();
        private BackgroundWorker _worker;

        private IContainer components;
        private Timer updateTimer;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem clearLogToolStripMenuItem;
        private SplitContainer splitContainer1;
        private DataGridView dataGridView1;
        private DataGridViewImageColumn colStatus;
        private IntegerDataGridViewColumn colNextUpdate;
        private DataGridViewTextBoxColumn colCacheID;
        private DataGridViewTextBoxColumn colTimeToRun;
        private DataGridViewTextBoxColumn colCommunicationType;
        private DataGridViewTextBoxColumn ColConnected;
        private DataGridViewTextBoxColumn colValid;
        private DataGridView dataGridView2;
        private DataGridViewTextBoxColumn colTimeStamp;
        private DataGridViewTextBoxColumn colReplicaID;
        private DataGridViewTextBoxColumn colAction;
        private DataGridViewTextBoxColumn colSize;
        private DataGridViewTextBoxColumn colDescription;

		public ReplicaStatus()
		{
            this.InitializeComponent();
            _worker = CreateBackgroundWorker();

            m_PUTCellStyle.ForeColor = Color.Blue;
            m_GETCellStyle.ForeColor = Color.Green;
            m_DELCellStyle.ForeColor = Color.Red;
            m_CACHECellStyle.ForeColor = Color.Black;

			// These are static events, so they hold a reference to this form until Dispose removes
			// the handlers.
			RobViewReplicaFactory.AfterGet += new EventHandler<ReplicaUpdateEventArgs>(RobViewReplicaFactory_AfterGet);
            RobViewReplicaFactory.AfterPut += new EventHandler<ReplicaUpdateEventArgs>(RobViewReplicaFactory_AfterPut);
            RobViewReplicaFactory.AfterDelete += new EventHandler<ReplicaUpdateEventArgs>(RobViewReplicaFactory_AfterDelete);
            RobViewReplicaFactory.AfterRename += new EventHandler<ReplicaUpdateRenameEventArgs>(RobViewReplicaFactory_AfterRename);
			CacheFactory.CacheFileChanged += new EventHandler<CacheFileChangedEventArgs>(CacheFactory_CacheFileChanged);
		}

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Take the same lock as AddRow so that no handler can enqueue while the queue is being
            // enumerated.
            lock (_replicaRows)
			{
				DataGridViewRow row;
				foreach (InternalPlugins.ReplicaRow replicaRow in _replicaRows)
				{
					// Row represent the updated process value
					row = new DataGridViewRow();
					row.CreateCells(this.dataGridView2, replicaRow.Time, replicaRow.CahceId, replicaRow.Operation, replicaRow.Size, replicaRow.Path);
					row.DefaultCellStyle = m_PUTCellStyle;

					AddFileChange(row);
				}
			}
        }
        protected override void OnPluginInit()
		{
			base.OnPluginInit();
		}


        #region Event handling
        private void CacheFactory_CacheFileChanged(object sender, CacheFileChangedEventArgs e)
		{
			// Get maps to CACHE_GET, and Delete maps to
			// CACHE_DEL. Any other action is logged as CACHE_UNKNOWN.
			string action = "CACHE_UNKNOWN";
			if (e.Action == DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.CacheAction.Get)
				action = "CACHE_GET";
			else if (e.Action == DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.CacheAction.Delete)
				action = "CACHE_DEL";

			InternalPlugins.ReplicaRow replicaRow = new InternalPlugins.ReplicaRow(DateTime.Now, e.CacheId, action, e.StreamSize, e.Path);
            this.AddRow(replicaRow);
		}

		private void RobViewReplicaFactory_AfterRename(object sender, ReplicaUpdateEventArgs e)
		{
			InternalPlugins.ReplicaRow replicaRow = new InternalPlugins.ReplicaRow(DateTime.Now, e.CacheId, "REN", e.StreamSize, e.Path);
            this.AddRow(replicaRow);
		}
        private void RobViewReplicaFactory_AfterDelete(object sender, ReplicaUpdateEventArgs e)
		{
			InternalPlugins.ReplicaRow replicaRow = new InternalPlugins.ReplicaRow(DateTime.Now, e.CacheId, "Del", e.StreamSize, e.Path);
            this.AddRow(replicaRow);
		}
		private void RobViewReplicaFactory_AfterPut(object sender, ReplicaUpdateEventArgs e)
		{
			InternalPlugins.ReplicaRow replicaRow = new InternalPlugins.ReplicaRow(DateTime.Now, e.CacheId, "PUT", e.StreamSize, e.Path);
            this.AddRow(replicaRow);
		}

		private void RobViewReplicaFactory_AfterGet(object sender, ReplicaUpdateEventArgs e)
		{
			InternalPlugins.ReplicaRow replicaRow = new InternalPlugins.ReplicaRow(DateTime.Now, e.CacheId, "GET", e.StreamSize, e.Path);
            this.AddRow(replicaRow);
		}
        #endregion

        #region Adding rows to DataGridViews
        private void AddRow(InternalPlugins.ReplicaRow replicaRow)
        {
            // While visible, the row is built and added on the UI thread. Otherwise it is only
            // queued, and grid work waits until OnShown.
            if (this.Visible)
            {
                this.BeginInvokeCheckDisposed(delegate
                            {
                                DataGridViewRow row = new DataGridViewRow();
                                row.CreateCells(this.dataGridView2, replicaRow.Time, replicaRow.CahceId, replicaRow.Operation, replicaRow.Size, replicaRow.Path);
                                row.DefaultCellStyle = m_PUTCellStyle;
                                AddFileChange(row);
                            }
                    );
            }
            else
            {
                lock (_replicaRows)
			    {
                    // The check happens before enqueueing. With 1001 entries, one is dropped and
                    // one added, so the queue stays at 1001 at most.
                    if (_replicaRows.Count > 1000)
                        _replicaRows.Dequeue();

                    _replicaRows.Enqueue(replicaRow);
                }
            }
        }

        private void AddFileChange(DataGridViewRow row)
        {
            // The log is not trimmed row by row. When it passes 1000 rows the whole grid is
            // emptied, so the count goes from 1001 back to 1.
            if (this.dataGridView2.Rows.Count > 1000)
                dataGridView2.Rows.Clear();

            this.dataGridView2.Rows.Add(row);
        }
        #endregion

		#region DataGridView status update
        /// <summary>
        /// This is a linear search on the Cache ID cell. It returns null when no row matches, and
        /// the caller then adds a new row.
        /// </summary>
        private DataGridViewRow FindRow(string cacheID)
        {
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if (row.Cells["colCacheID"].Value.ToString() == cacheID)
                    return row;
            }

            return null;
        }

        private bool IsInList(IList<CacheFileService> lstCaches, string cacheID)
        {
            foreach (CacheFileService service in lstCaches)
            {
                if (service.CacheId == cacheID)
                    return true;
            }

            return false;
        }
        #endregion

        #region Background update worker
        private void updateTimer_Tick(object sender, EventArgs e)
		{
            try
            {
                // RunWorkerAsync throws if the worker is still busy, so a tick that arrives during
                // a refresh is skipped.
                if (_worker != null && !_worker.IsBusy)
                    _worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
		}

        private BackgroundWorker CreateBackgroundWorker()
        {
            BackgroundWorker backgroundWorker = new BackgroundWorker();
         
            backgroundWorker.DoWork += (s, args) =>
                {
                    try
                    {
                        // The timer stays off while a refresh runs and RunWorkerCompleted turns it
                        // back on. This keeps refreshes from stacking up.
                        this.updateTimer.Enabled = false;
                        UpdateDataGridView();
                    }
                    catch (Exception ex)
                    {
                        Logger.Internal.LogWarningMessage("ReplicaStatus", "Exception during update: " + ex.Message);
                        updateTimer.Enabled = true;
                    }
                };

            backgroundWorker.RunWorkerCompleted += (s, args) =>
                {
                    this.updateTimer.Enabled = true;
                };

            return backgroundWorker;
        }

        private void UpdateDataGridView()
        {
            // While hidden, GetAll is not called and the grid is left as it is.
            if (Visible)
            {
                // The cache list is read on the worker thread, but dataGridView1 is only touched
                // inside the BeginInvoke delegate on the UI thread.
                IList<CacheFileService> m_Caches = CacheFactory.Current.GetAll();

                this.dataGridView1.BeginInvoke(new MethodInvoker(
                delegate
                {
                    //Removing items no longer in list
                    for (int i = 0; i < dataGridView1.Rows.Count; i++)
                    {
                        if (!IsInList(m_Caches, dataGridView1.Rows[i].Cells["colCacheID"].Value.ToString()))
                            dataGridView1.Rows.RemoveAt(i);
                    }

                    //Adding, or updating existing rows
                    foreach (CacheFileService service in m_Caches)
                    {
                        DataGridViewRow row = FindRow(service.CacheId);
                        if (row != null)
                        {
                            // Values must follow the column order of dataGridView1: status, next
                            // update, cache ID, time to run, type, connected, valid. The icon is
                            // play while updating, stop when NextUpdate is -1, and pause
                            // otherwise. TimeToRun is rounded to two decimals, for example 1.23456
                            // s shows as 1.23.
                            row.SetValues(
                                service.IsUpdating ? Properties.Resources.media_play_green : (service.NextUpdate == -1) ? Properties.Resources.sign_stop : Properties.Resources.media_pause,
                                service.NextUpdate,
                                service.CacheId,
                                Math.Round(service.TimeToRun.TotalSeconds, 2),
                                service.CommunicationType,
                                service.Connected,
                                service.IsCacheValid()
                                );
                        }
                        else
                        {
                            // Same value order and icon rule as the SetValues call above. Change
                            // both together.
                            dataGridView1.Rows.Add(
                                service.IsUpdating ? Properties.Resources.media_play_green : (service.NextUpdate == -1) ? Properties.Resources.sign_stop : Properties.Resources.media_pause,
                                service.NextUpdate,
                                service.CacheId,
                                Math.Round(service.TimeToRun.TotalSeconds, 2),
                                service.CommunicationType,
                                service.Connected,
                                service.IsCacheValid()
                                );
                        }
                    }
                }));
            }
        }
        #endregion

        #region GUI events
        private void clearLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.dataGridView2.Rows.Clear();
        }

        /// <summary>
        /// This is wired to dataGridView1.SelectionChanged. It clears every selection so that no
        /// row stays highlighted.
        /// </summary>
        private void dataGridView2_SelectionChanged(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in (sender as DataGridView).Rows)
            {
                row.Selected = false;
            }
        }
        #endregion

        #region Plugin
        /// <summary>
        /// Remove the static event handlers so the factories stop calling into this form after it
        /// is disposed. A new delegate on the same method and target matches the one added in the
        /// constructor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            RobViewReplicaFactory.AfterGet -= new EventHandler<ReplicaUpdateEventArgs>(RobViewReplicaFactory_AfterGet);
            RobViewReplicaFactory.AfterPut -= new EventHandler<ReplicaUpdateEventArgs>(RobViewReplicaFactory_AfterPut);
            RobViewReplicaFactory.AfterDelete -= new EventHandler<ReplicaUpdateEventArgs>(RobViewReplicaFactory_AfterDelete);
            RobViewReplicaFactory.AfterRename -= new EventHandler<ReplicaUpdateRenameEventArgs>(RobViewReplicaFactory_AfterRename);
            CacheFactory.CacheFileChanged -= new EventHandler<CacheFileChangedEventArgs>(CacheFactory_CacheFileChanged);

            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.components = new Container();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ReplicaStatus));
            this.updateTimer = new Timer(this.components);
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.clearLogToolStripMenuItem = new ToolStripMenuItem();
            this.splitContainer1 = new SplitContainer();
            this.dataGridView2 = new DataGridView();
            this.colTimeStamp = new DataGridViewTextBoxColumn();
            this.colReplicaID = new DataGridViewTextBoxColumn();
            this.colAction = new DataGridViewTextBoxColumn();
            this.colSize = new DataGridViewTextBoxColumn();
            this.colDescription = new DataGridViewTextBoxColumn();
            this.dataGridView1 = new DataGridView();
            this.colStatus = new DataGridViewImageColumn();
            this.colNextUpdate = new IntegerDataGridViewColumn();
            this.colCacheID = new DataGridViewTextBoxColumn();
            this.colTimeToRun = new DataGridViewTextBoxColumn();
            this.colCommunicationType = new DataGridViewTextBoxColumn();
            this.ColConnected = new DataGridViewTextBoxColumn();
            this.colValid = new DataGridViewTextBoxColumn();
            this.contextMenuStrip1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((ISupportInitialize)(this.dataGridView2)).BeginInit();
            ((ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // updateTimer
            // 
            this.updateTimer.Enabled = true;
            this.updateTimer.Interval = 1000;
            this.updateTimer.Tick += new EventHandler(this.updateTimer_Tick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Font = new Font("Tahoma", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
            this.clearLogToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new Size(168, 34);
            // 
            // clearLogToolStripMenuItem
            // 
            this.clearLogToolStripMenuItem.Name = "clearLogToolStripMenuItem";
            this.clearLogToolStripMenuItem.Size = new Size(167, 30);
            this.clearLogToolStripMenuItem.Text = "Clear log";
            this.clearLogToolStripMenuItem.Click += new EventHandler(this.clearLogToolStripMenuItem_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.dataGridView1);
            this.splitContainer1.Panel2.Controls.Add(this.dataGridView2);
            this.splitContainer1.Size = new Size(669, 514);
            this.splitContainer1.SplitterDistance = 257;
            this.splitContainer1.TabIndex = 2;
            // 
            // dataGridView2
            // 
            this.dataGridView2.AllowUserToAddRows = false;
            this.dataGridView2.AllowUserToDeleteRows = false;
            this.dataGridView2.AllowUserToResizeRows = false;
            dataGridViewCellStyle3.BackColor = Color.Cornsilk;
            this.dataGridView2.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridView2.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView2.Columns.AddRange(new DataGridViewColumn[] {
            this.colTimeStamp,
            this.colReplicaID,
            this.colAction,
            this.colSize,
            this.colDescription});
            this.dataGridView2.ContextMenuStrip = this.contextMenuStrip1;
            this.dataGridView2.Dock = DockStyle.Fill;
            this.dataGridView2.Location = new Point(0, 0);
            this.dataGridView2.MultiSelect = false;
            this.dataGridView2.Name = "dataGridView2";
            this.dataGridView2.ReadOnly = true;
            this.dataGridView2.RowHeadersVisible = false;
            this.dataGridView2.Size = new Size(669, 253);
            this.dataGridView2.TabIndex = 2;
            // 
            // colTimeStamp
            // 
            this.colTimeStamp.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.colTimeStamp.HeaderText = "TimeStamp";
            this.colTimeStamp.Name = "colTimeStamp";
            this.colTimeStamp.ReadOnly = true;
            this.colTimeStamp.Width = 85;
            // 
            // colReplicaID
            // 
            this.colReplicaID.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.colReplicaID.HeaderText = "Replica ID";
            this.colReplicaID.Name = "colReplicaID";
            this.colReplicaID.ReadOnly = true;
            this.colReplicaID.Width = 82;
            // 
            // colAction
            // 
            this.colAction.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.colAction.HeaderText = "Action";
            this.colAction.Name = "colAction";
            this.colAction.ReadOnly = true;
            this.colAction.Width = 62;
            // 
            // colSize
            // 
            this.colSize.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.colSize.HeaderText = "Size";
            this.colSize.Name = "colSize";
            this.colSize.ReadOnly = true;
            this.colSize.Width = 52;
            // 
            // colDescription
            // 
            this.colDescription.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.colDescription.HeaderText = "Description";
            this.colDescription.Name = "colDescription";
            this.colDescription.ReadOnly = true;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = Color.Cornsilk;
            this.dataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
            this.colStatus,
            this.colNextUpdate,
            this.colCacheID,
            this.colTimeToRun,
            this.colCommunicationType,
            this.ColConnected,
            this.colValid});
            this.dataGridView1.Dock = DockStyle.Fill;
            this.dataGridView1.Location = new Point(0, 0);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.Size = new Size(669, 257);
            this.dataGridView1.TabIndex = 1;
            this.dataGridView1.SelectionChanged += new EventHandler(this.dataGridView2_SelectionChanged);
            // 
            // colStatus
            // 
            this.colStatus.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.NullValue = resources.GetObject("dataGridViewCellStyle2.NullValue");
            this.colStatus.DefaultCellStyle = dataGridViewCellStyle2;
            this.colStatus.HeaderText = "Status";
            this.colStatus.Name = "colStatus";
            this.colStatus.ReadOnly = true;
            this.colStatus.Width = 43;
            // 
            // colNextUpdate
            // 
            this.colNextUpdate.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.colNextUpdate.HeaderText = "NextUpdate";
            this.colNextUpdate.Name = "colNextUpdate";
            this.colNextUpdate.ReadOnly = true;
            this.colNextUpdate.Width = 89;
            // 
            // colCacheID
            // 
            this.colCacheID.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.colCacheID.HeaderText = "Cache ID";
            this.colCacheID.Name = "colCacheID";
            this.colCacheID.ReadOnly = true;
            // 
            // colTimeToRun
            // 
            this.colTimeToRun.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.colTimeToRun.HeaderText = "TimeToRun";
            this.colTimeToRun.Name = "colTimeToRun";
            this.colTimeToRun.ReadOnly = true;
            this.colTimeToRun.Width = 88;
            // 
            // colCommunicationType
            // 
            this.colCommunicationType.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.colCommunicationType.HeaderText = "Type";
            this.colCommunicationType.Name = "colCommunicationType";
            this.colCommunicationType.ReadOnly = true;
            this.colCommunicationType.Width = 56;
            // 
            // ColConnected
            // 
            this.ColConnected.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.ColConnected.HeaderText = "Connnected";
            this.ColConnected.Name = "ColConnected";
            this.ColConnected.ReadOnly = true;
            this.ColConnected.Width = 90;
            // 
            // colValid
            // 
            this.colValid.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.colValid.HeaderText = "Valid";
            this.colValid.Name = "colValid";
            this.colValid.ReadOnly = true;
            this.colValid.Width = 55;
            // 
            // ReplicaStatus
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(669, 514);
            this.Controls.Add(this.splitContainer1);
            this.Name = "ReplicaStatus";
            this.Text = "ReplicaStatus";
            this.contextMenuStrip1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((ISupportInitialize)(this.dataGridView2)).EndInit();
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
