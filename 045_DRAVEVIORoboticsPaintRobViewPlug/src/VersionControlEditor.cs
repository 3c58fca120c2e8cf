using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.VersionControl;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.VersionControlEditor
{
    /// <summary>
    /// Shows the version history of a file or folder of the selected machine's replicas (deleted
    /// files included) and restores an older version of a file to its replica.
    /// </summary>
    [PluginInfo("Version Control Editor", "Editors", null)]
    public class VersionControlEditor : PluginBase
    {
        internal delegate void SafeInsertRowDelegate(DataRow row);

        private VersionControlFileExplorerControl fileExplorer;
        private VersionControlDataGridView historyGrid;
        private SplitContainer splitContainer;
        private ToolStrip toolStrip;
        private ToolStripButton btnAllVersions;

        private IMachineSelector _machineSelector;
        private IMachine _machine;
        private IReplica _historyReplica;
        private string _historyPath;

        public VersionControlEditor()
        {
            InitializeComponent();
            historyGrid.CustomVirtualMode = true;
            DataSourceManager.FinishedLoadingData += DataSourceManager_FinishedLoadingData;
        }

        protected override void OnPluginInit()
        {
            Plugin.Menu = toolStrip;
            _machineSelector = API.PlantStructure.Selector.ShowMachineSelector(this);
            _machineSelector.SelectedChangedEvent += MachineSelector_SelectedChangedEvent;
            if (_machineSelector.Selected != null)
            {
                this.BeginInvokeCheckDisposed(() => SetMachine(_machineSelector.Selected));
            }
        }

        public override void OnTranslation(string language)
        {
            base.OnTranslation(language);
            historyGrid.SetGridHeader(DataSourceManager.SourceColumnName, Translation.GetString("Source", "Source"));
            historyGrid.SetGridHeader(DataSourceManager.UserColumnName, Translation.GetString("User", "User"));
            historyGrid.SetGridHeader(DataSourceManager.DateColumnName, Translation.GetString("Date", "Date"));
            historyGrid.SetGridHeader(DataSourceManager.PathColumnName, Translation.GetString("Path", "Path"));
            historyGrid.SetGridHeader(DataSourceManager.CommentColumnName, Translation.GetString("Comment", "Comment"));
            historyGrid.SetGridHeader(DataSourceManager.RestoreColumnName, Translation.GetString("Restore", "Restore"));
            this.BeginInvokeCheckDisposed(() => historyGrid.OnTranslation());
        }

        private void MachineSelector_SelectedChangedEvent(object sender, MachineSelectorEventArgs e)
        {
            this.BeginInvokeCheckDisposed(() => SetMachine(e.Machine));
        }

        /// <summary>
        /// Shows the file tree of the machine; the history is emptied until a node is selected.
        /// </summary>
        internal void SetMachine(IMachine machine)
        {
            _machine = machine;
            historyGrid.DataSource = null;
            fileExplorer.SetMachine(machine);
        }

        /// <summary>
        /// The deleted files of the replica selected in the tree, as paths relative to its root.
        /// </summary>
        internal IList<string> GetListOfDeletedFiles()
        {
            IReplica replica = fileExplorer.GetSelectedReplica();
            bool ips = _machine != null && _machine.IPS != null && replica != null && replica == _machine.IPS.Replica;
            return fileExplorer.GetListOfDeletedFiles(ips) ?? new List<string>();
        }

        /// <summary>
        /// Adds a history row to the shown table; rows of an earlier, replaced table are dropped.
        /// </summary>
        internal void SafeInsertRow(DataRow row)
        {
            if (DataSourceManager.Main != null && row.Table == DataSourceManager.Main)
            {
                DataSourceManager.Main.Rows.Add(row);
            }
        }

        private void fileExplorer_AfterSelect(object sender, TreeViewEventArgs e)
        {
            IReplica replica = fileExplorer.GetSelectedReplica();
            if (replica == null)
            {
                return;
            }
            IFileServiceInfo info = fileExplorer.GetSelectedIFileServiceInfo();
            ShowHistory(replica, info != null ? info.Path : "/", info == null || info.IsDirectory);
        }

        /// <summary>
        /// Lists the versions of the path (of every file under it for a folder), newest first.
        /// </summary>
        internal void ShowHistory(IReplica replica, string path, bool directory)
        {
            if (!DataSourceManager.Ready)
            {
                DataSourceManager.Cancel();
            }
            historyGrid.DisableRowSorting();
            historyGrid.DataSource = null;
            _historyReplica = replica;
            _historyPath = path;
            DataSourceManager.GetHistory(replica, path, this, directory);
            if (API.Config.VersionControlRunning)
            {
                historyGrid.DataSource = DataSourceManager.Main;
                historyGrid.Columns[DataSourceManager.ShaColumnName].Visible = false;
                historyGrid.Columns[DataSourceManager.DeletedColumnName].Visible = false;
            }
        }

        private void DataSourceManager_FinishedLoadingData(object sender, DataSourceUpdateEventArgs e)
        {
            this.BeginInvokeCheckDisposed(() => historyGrid.EnableRowSorting());
        }

        private void historyGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || historyGrid.Columns[e.ColumnIndex].Name != DataSourceManager.RestoreColumnName)
            {
                return;
            }
            DataRowView rowView = historyGrid.Rows[e.RowIndex].DataBoundItem as DataRowView;
            if (rowView != null)
            {
                RestoreVersion(rowView.Row);
                fileExplorer.ReloadSelected();
            }
        }

        /// <summary>
        /// Writes the version of the history row back to its file in the replica (a deleted file
        /// comes back); the replica's version control records the change.
        /// </summary>
        internal void RestoreVersion(DataRow row)
        {
            string path = GetReplicaPath((string)row[DataSourceManager.PathColumnName]);
            IVersionControlFile version = _historyReplica.VersionControlGetFileFromHistory(path, (string)row[DataSourceManager.ShaColumnName]);
            // The history gives the file's text as Windows-1252, so it is written back the same way.
            using (Stream stream = new MemoryStream(Encoding.GetEncoding(1252).GetBytes(version.Content)))
            {
                _historyReplica.Save(path, stream);
            }
            Logger.Operator.LogInformationMessage(_historyReplica.Name, Translation.GetString("VersionRestored", "{0} restored to the version of {1}"),
                path, row[DataSourceManager.DateColumnName]);
        }

        /// <summary>
        /// History paths are relative and lower case ("prog/a.mod"); below the shown path they keep
        /// the spelling of the tree ("/PROG" gives "/PROG/a.mod").
        /// </summary>
        private string GetReplicaPath(string historyPath)
        {
            string path = "/" + historyPath.TrimStart('/');
            string shown = (_historyPath ?? "/").TrimEnd('/');
            if (path.StartsWith(shown, StringComparison.OrdinalIgnoreCase))
            {
                return shown + path.Substring(shown.Length);
            }
            return path;
        }

        private void btnAllVersions_CheckedChanged(object sender, EventArgs e)
        {
            DataSourceManager.NumberOfCommitsHistory = btnAllVersions.Checked ? (int?)null : DataSourceManager.DefaultNumberOfCommitsHistory;
            if (_historyReplica != null)
            {
                ShowHistory(_historyReplica, _historyPath, fileExplorer.GetSelectedIFileServiceInfo() == null || fileExplorer.GetSelectedIFileServiceInfo().IsDirectory);
            }
        }

        protected override void Dispose(bool disposing)
        {
            DataSourceManager.FinishedLoadingData -= DataSourceManager_FinishedLoadingData;
            if (_machineSelector != null)
            {
                _machineSelector.SelectedChangedEvent -= MachineSelector_SelectedChangedEvent;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.splitContainer = new SplitContainer();
            this.fileExplorer = new VersionControlFileExplorerControl();
            this.historyGrid = new VersionControlDataGridView();
            this.toolStrip = new ToolStrip();
            this.btnAllVersions = new ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)(this.historyGrid)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = DockStyle.Fill;
            this.splitContainer.Panel1.Controls.Add(this.fileExplorer);
            this.splitContainer.Panel2.Controls.Add(this.historyGrid);
            this.splitContainer.SplitterDistance = 280;
            // 
            // fileExplorer
            // 
            this.fileExplorer.Dock = DockStyle.Fill;
            this.fileExplorer.AfterSelect += new TreeViewEventHandler(this.fileExplorer_AfterSelect);
            // 
            // historyGrid
            // 
            this.historyGrid.AllowUserToAddRows = false;
            this.historyGrid.AllowUserToDeleteRows = false;
            this.historyGrid.ReadOnly = true;
            this.historyGrid.RowHeadersVisible = false;
            this.historyGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.historyGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.historyGrid.Dock = DockStyle.Fill;
            this.historyGrid.CellContentClick += new DataGridViewCellEventHandler(this.historyGrid_CellContentClick);
            // 
            // toolStrip
            // 
            this.toolStrip.Items.Add(this.btnAllVersions);
            this.toolStrip.Visible = false;
            // 
            // btnAllVersions
            // 
            this.btnAllVersions.CheckOnClick = true;
            this.btnAllVersions.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.btnAllVersions.Text = "All versions";
            this.btnAllVersions.CheckedChanged += new EventHandler(this.btnAllVersions_CheckedChanged);
            // 
            // VersionControlEditor
            // 
            this.ClientSize = new System.Drawing.Size(792, 566);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.toolStrip);
            this.Name = "VersionControlEditor";
            this.Text = "Version Control Editor";
            ((System.ComponentModel.ISupportInitialize)(this.historyGrid)).EndInit();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
