/*
 * Lists one machine's temporary-storage files in a grid, lets the user tick rows for publishing
 * and for notification, and acts on the ticked rows through RobViewTempStorage. Databind stores
 * the machine and fills the grid from TableFactory, and every later step uses that stored machine,
 * so Databind has to run before the grid is edited. Each edited cell goes through
 * CellValueChanged, which recomputes whether Publish is enabled, copies notification ticks onto
 * the file objects, and raises FilesSelected with the currently ticked files.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool.Properties;
using DRAVEVIO.Robotics.Paint.RobView.Replica.TempStorage;


namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool
{
    public partial class MachineViewControl : UserControl
    {
        /// <summary>
        /// Null until Databind runs; ticking a Publish cell before that throws when the replica
        /// lookup dereferences it.
        /// </summary>
        IMachine m_machine;

        public event EventHandler<FilesSelectedEventArgs> FilesSelected;

        public MachineViewControl()
        {
            InitializeComponent();
            // Starts disabled and is enabled only by the ticked-row check in CellValueChanged.
            btnPublish.Enabled = false;
            dataGridView.CellFormatting += dataGridView1_CellFormatting;
            dataGridView.CellValueChanged += dataGridView_CellValueChanged;
            dataGridView.CellClick += dataGridView_CellClick;
        }

        public void Databind(IMachine machine)
        {
            m_machine = machine;
            RefreshTable();
        }

        internal void RefreshTable()
        {
            // Assigning a new table rebuilds every row, so ticks not kept in the table are lost.
            dataGridView.DataSource = TableFactory.GetTable(m_machine);
        }


        public void PublishSelected()
        {
            List<ITempStorageFile> list = GetSelectedFiles();
            foreach (var f in list)
            {
                RobViewTempStorage.Current.Publish(f.ReplicaId, f.Path);
            }

            // Queued with BeginInvoke so the table is rebuilt after the current UI message
            // finishes, not in the middle of it.
            BeginInvoke((MethodInvoker)delegate { RefreshTable(); });
        }

        /// <summary>
        /// Only discards; the grid is not refreshed here.
        /// </summary>
        internal void DeleteSelected()
        {
            List<ITempStorageFile> list = GetSelectedFiles();
            foreach (var f in list)
            {
                RobViewTempStorage.Current.DiscardWork(f.ReplicaId, f.Path);
            }
        }

        void dataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex == -1) return;  //header

            // Writing Value in code raises CellValueChanged, which recomputes the Publish button
            // state.
            if (dataGridView.Columns[e.ColumnIndex].Name == colSync.Name)
            {
                // Toggle the current value
                dataGridView[e.ColumnIndex, e.RowIndex].Value = !((bool)dataGridView[e.ColumnIndex, e.RowIndex].Value);
            }
        }

        void dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            
            if (e.RowIndex == -1) return;  //header

            if (dataGridView.Columns[e.ColumnIndex].Name == colSync.Name)
            {
                // Publish is disabled first and turned back on only when a ticked row's replica is
                // online; a change in any other column leaves it as it is.
                btnPublish.Enabled = false;
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    // The Sync cell is cast directly, so it must hold a bool.
                    if ((bool)row.Cells[colSync.Name].Value)
                    {
                        // The hidden Tag column carries the row's file object.
                        ITempStorageFile file = (ITempStorageFile)row.Cells[colTag.Name].Value;
                        // Example: with two ticked rows, one on an offline replica and one on an
                        // online replica, the second row enables the button.
                        if (m_machine.GetReplica(file.ReplicaId).GetFileServiceState() == FileServiceState.Online)
                        {
                            btnPublish.Enabled = true;
                            continue;
                        }
                    }
                }
            }

            if (dataGridView.Columns[e.ColumnIndex].Name == colNotify.Name)
            {
                // A failed cast or write is logged and swallowed, so FilesSelected is still
                // raised.
                try
                {
                    ((ITempStorageFile)dataGridView[colTag.Name, e.RowIndex].Value).NotifyOnReplicaOnline = (bool)dataGridView[e.ColumnIndex, e.RowIndex].Value;
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                }
            }

            // Raised for an edit in any column, not just the Publish column.
            OnFilesSelected();
            
        }

        void OnFilesSelected()
        {
            // The file list is built only when something is subscribed.
            if (FilesSelected != null)
            {
                List<ITempStorageFile> files = GetSelectedFiles();
                FilesSelected(this, new FilesSelectedEventArgs(files, m_machine));
            }
        }

        /// <summary>
        /// Returns ticked rows in grid order and skips any row whose Tag does not hold an
        /// ITempStorageFile.
        /// </summary>
        List<ITempStorageFile> GetSelectedFiles()
        {

            List<ITempStorageFile> list = new List<ITempStorageFile>();
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                if ((bool)row.Cells[colSync.Name].Value)
                {
                    ITempStorageFile file = row.Cells[colTag.Name].Value as ITempStorageFile;
                    if (file != null)
                    {
                        list.Add(file);
                    }
                }
            }

            return list;
        }

        void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // The image column is unbound, so its picture is chosen from the hidden replica text;
            // any other text leaves the cell value unchanged.
            if (dataGridView.Columns[e.ColumnIndex].Name == colReplica.Name && e.RowIndex > -1)
            {
                DataGridViewRow row = dataGridView.Rows[e.RowIndex];
                DataGridViewCell cell = row.Cells[colReplicaText.Name];
                if ((string)cell.Value == "CONTROLLER")
                {
                    e.Value = Resources.robot32_sync;
                }
                else if ((string)cell.Value == "IPS")
                {
                    e.Value = Resources.Ips32_sync;
                }
                else if ((string)cell.Value == "SERVER")
                {
                    e.Value = Resources.data32_sync;
                }
            }
        }

        private void btnPublish_Click(object sender, EventArgs e)
        {
            PublishSelected();
            // PublishSelected has already queued one refresh, so the table is rebuilt here and
            // again afterwards.
            RefreshTable();
        }

    }
}
