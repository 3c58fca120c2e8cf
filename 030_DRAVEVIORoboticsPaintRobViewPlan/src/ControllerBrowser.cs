/*
 * Lets the user pick a robot controller and add it to the parent machine, either from a scan
 * result or from a typed offline address. Scanning runs in two stages: StartPing builds the
 * address list and, outside NetScanner mode, pings it; then StartScanning queues one thread-pool
 * worker per registered scanner type, each scanning every responding node. Workers append into a
 * shared locked list and ask the UI thread to redraw the whole ListView, while a locked counter of
 * running workers keeps the Scan button disabled until the last one finishes. Selecting a row
 * copies its ControllerData into the public properties, which AddController then passes to
 * Machine.CreateController.
 */
using System;
using System.Windows.Forms;
using System.Net;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using System.Collections.Generic;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.Types;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using System.ComponentModel;

namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructure.GUI
{
    /// <summary>
    /// Dialog for browsing and adding available controllers.
    /// </summary>  
    public partial class ControllerBrowser : Form
    {
        private string m_strControllerType = "";
        private string m_strNode = "";
        private string m_strSystemName = "";
        private string m_strControllerName = "";
        private string m_strSystemID = "";
        private string m_strRemotePath = "";
        /// <summary>
        /// Used only when it is a Machine; for any other type AddController does nothing.
        /// </summary>
        private IMachine m_parent;  // If result should be applied to certain machine

        // GENERAL
        public string SystemName
        {
            get { return m_strSystemName; }
            internal set { m_strSystemName = value; }
        }
        public string Node
        {
            get { return m_strNode; }
            internal set { m_strNode = value; }
        }
        public string ControllerName
        {
            // Strips double quotes from both ends, so a stored "\"Paint1\"" is returned as Paint1.
            get { return m_strControllerName.Trim('\"'); ; }
            internal set { m_strControllerName = value; }
        }
        public string ControllerType
        {
            get { return m_strControllerType; }
            internal set { m_strControllerType = value; }
        }
        public string SystemID
        {
            get { return m_strSystemID; }
            internal set { m_strSystemID = value; }
        }
        public string RemotePath
        {
            get { return m_strRemotePath; }
            internal set { m_strRemotePath = value; }
        }

        // PARENT
        public IMachine Parent
        {
            get { return m_parent; }
            internal set { m_parent = value; }
        }


        /// <summary>
        /// Number of scanner workers still running; it is read and written only under lock(this),
        /// and the Scan button is enabled only when it reaches zero or less.
        /// </summary>
        int m_nScannerTypesCount;
        /// <summary>
        /// Results from all scanner workers, shared between thread-pool threads and the UI thread,
        /// so every access locks on the list itself.
        /// </summary>
        List<ControllerData> m_lstControllerData = new List<ControllerData>();
        /// <summary>
        /// Addresses each scanner scans; in NetScanner mode it holds a single null entry instead of
        /// real addresses.
        /// </summary>
        List<IPAddress> m_ValidNodes;
        private System.Version m_Version;
        private ControllerListViewColumnSorter _columnSorter = new ControllerListViewColumnSorter();
        public System.Version Version
        {
            get { return m_Version; }
            internal set { m_Version = value; }
        }
        #region Initialize

        /// <summary>
        /// Constructor for Search Node 
        /// </summary>
        public ControllerBrowser(IMachine parent)
        {
            InitializeComponent();
            m_parent = parent;

            btnScan.Enabled = true;
            btnAdd.Enabled = false;
            lvControllers.Enabled = true;
            // Gives both IP fields a valid default, so a range scan started before any edit covers
            // just the local host.
            txtIPStart.Text = txtIPEnd.Text = PluginAPI.Helpers.Net.LocalHost.ToString();
            // ping the nodes when the form is load
            StartPing();
            lvControllers.ColumnClick += new ColumnClickEventHandler(lvControllers_ColumnClick);
            lvControllers.ListViewItemSorter = _columnSorter;

        }

        #endregion

        private void lvControllers_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Picks the sort column in the shared sorter; Sort then reorders the items with it.
            _columnSorter.SetColumn(e.Column);
            lvControllers.Sort();
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        private void StartScanning()
        {
            try
            {
                // An empty list starts no workers, so the counter is left as it is.
                if (m_ValidNodes.Count > 0)
                {
                    lock (m_lstControllerData)
                    {
                        // Clears the previous scan's results before any new worker can add to the
                        // list.
                        m_lstControllerData.Clear();
                    }

                    foreach (RobotControllerScannerType type in PlantStructureFactory.RobotControllerScannerTypes)
                    {
                        // Each scanner type gets its own worker, and all of them read the same
                        // m_ValidNodes.
                        ThreadPool.QueueUserWorkItem(new WaitCallback(ScanningThread), type);
                    }
                }
            }
            catch (System.Exception ex)
            {
                PluginAPI.Logger.Internal.LogException(ex);
            }
        }

        private void ScanningThread(object obj)
        {
            try
            {
                RobotControllerScannerType type = obj as RobotControllerScannerType;
                if (type != null)
                {
                    ControllerScanner scanner = type.CreateInstance();
                    if (scanner != null)
                    {
                        foreach (IPAddress ip in m_ValidNodes)
                        {
                            // Nodes are scanned one after another within this worker; other
                            // scanner types run in parallel on their own workers.
                            List<ControllerData> ctrlData = scanner.Scan(ip);
                            if (ctrlData != null && ctrlData.Count > 0)
                            {

                                lock (m_lstControllerData)
                                {
                                    m_lstControllerData.AddRange(ctrlData);
                                }
                                // Rebuilds the ListView after each node that returns data, so
                                // results show up while the scan continues.
                                ShowControllers();
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                PluginAPI.Logger.Internal.LogException(ex);
            }

            // Runs after the try/catch, so a scanner that throws still counts as finished and
            // cannot keep the Scan button disabled.
            lock (this)
            {
                m_nScannerTypesCount--;
            }

            UpdateScanButtonState();
        }

        private delegate void UpdateScanButtonStateDelegate();
        private void UpdateScanButtonState()
        {
            if (this.InvokeRequired)
            {
                // Scanner workers call this from thread-pool threads; BeginInvoke re-enters on the
                // UI thread without blocking the worker.
                this.BeginInvoke(new UpdateScanButtonStateDelegate(UpdateScanButtonState));
            }
            else
            {
                lock (this)
                {
                    // With three scanner types the button stays disabled until all three workers
                    // have decremented the counter to zero.
                    btnScan.Enabled = (m_nScannerTypesCount <= 0);
                }
            }
        }

        private void PingCompleted(List<IPAddress> validNodes)
        {
            // The callback gets only nodes that answered the ping; if none answered, no scan runs,
            // so the counter is reset here to re-enable Scan.
            if (validNodes.Count > 0)
            {
                m_ValidNodes = validNodes;
                StartScanning();
            }
            else
            {
                lock (this)
                {
                    m_nScannerTypesCount = 0;
                }
                UpdateScanButtonState();
            }
        }

        private void StartPing()
        {
            List<IPAddress> validNodes = new List<IPAddress>();
            // NetScanner mode skips pinging completely and relies on the scanners to find
            // controllers on their own.
            if (rbNetScanner.Checked && PlantStructureFactory.RobotControllerScannerTypes.Count > 0)
            {
                // A single null address makes each scanner run once, with no target node.
                validNodes.Add(null);
                m_ValidNodes = validNodes;
                lock (this)
                {
                    m_nScannerTypesCount = PlantStructureFactory.RobotControllerScannerTypes.Count;
                }
                // The counter is already positive here, so this disables Scan before any worker
                // starts.
                UpdateScanButtonState();
                lvControllers.Items.Clear();
                StartScanning();
            }
            else
            {
                byte[] fromAddr = txtIPStart.GetAddressBytes();
                byte[] toAddr = txtIPEnd.GetAddressBytes();
                byte[] crtAddr = txtIPStart.GetAddressBytes();
                for (int i = fromAddr[3]; i <= toAddr[3]; i++)
                {
                    crtAddr[3] = (byte)i;
                    validNodes.Add(new IPAddress(crtAddr));
                }

                if ((validNodes.Count > 0) && (PlantStructureFactory.RobotControllerScannerTypes.Count > 0))
                {
                    lock (this)
                    {
                        m_nScannerTypesCount = PlantStructureFactory.RobotControllerScannerTypes.Count;
                    }
                    UpdateScanButtonState();
                    lvControllers.Items.Clear();
                    // Pinging is refused without Windows administrator rights; a warning is logged
                    // and the method returns before any ping is sent.
                    if (!API.IsWindowsAdmin()) // (windows Vista and higher)
                    {
                        PluginAPI.Logger.Operator.LogWarningMessage(true, Translation.GetString("ControllerBrowser"), Translation.GetString("CurrentWindowsAdministrator"));
                        return;
                    }

                    // PingCompleted is called once every address has been pinged, with only the
                    // addresses that responded.
                    DRAVEVIO.Robotics.Paint.Net.Ping.ping(validNodes, 500, null, new DRAVEVIO.Robotics.Paint.Net.Ping.AllCompletedCallback(PingCompleted));
                }
            }

        }

        private delegate void ShowControllersDelegate();
        private void ShowControllers()
        {
            if (this.InvokeRequired)
            {
                // Workers call this from background threads; the rebuild always runs on the UI
                // thread.
                this.BeginInvoke(new ShowControllersDelegate(ShowControllers));
            }
            else
            {
                // Rebuilds the whole list from scratch instead of adding only new results.
                lvControllers.Items.Clear();
                // Removing the sorter while items are added stops the ListView sorting on every
                // Add; putting it back below sorts the full list once.
                lvControllers.ListViewItemSorter = null;
                ListViewItem item;
                lock (m_lstControllerData)
                {

                    foreach (ControllerData ctrlData in m_lstControllerData)
                    {
                        // The SystemId is the item key, so if two scanners report the same system
                        // only the first entry in the list is shown.
                        if (!lvControllers.Items.ContainsKey(ctrlData.SystemId))
                        {
                            item = lvControllers.Items.Add(ctrlData.SystemId, ctrlData.ControllerType, 0);
                            item.SubItems.Add(ctrlData.HostMachine);
                            item.SubItems.Add(ctrlData.ControllerName);
                            item.SubItems.Add(ctrlData.SystemName);
                            item.SubItems.Add(ctrlData.Version.ToString());
                            // The Tag keeps the full record for OnSelectedIndexChanged, including
                            // RemotePath, which has no column.
                            item.Tag = ctrlData;
                        }
                    }
                }
                lvControllers.ListViewItemSorter = _columnSorter;
            }
        }

        /// <summary>
        /// Add a new controller to the tree using the data from the form.
        /// </summary>
        private void AddController()
        {

            if (rbOffLineInput.Checked)
            {
                // Offline input uses the typed address as both node and remote path, an empty-GUID
                // system ID and a blank name.
                Node = RemotePath = ipOffLineInput.IPAddress.ToString();
                SystemID = Guid.Empty.ToString();
                ControllerName = "";
                ControllerType = cbRobotControllerTypes.SelectedItem.ToString();
            }

            if (!string.IsNullOrEmpty(Node))
            {
                Machine machine = m_parent as Machine;
                if (machine != null)
                {
                    // A controller is created only for the local host, for offline input, or for
                    // an address that no controller in the plant structure has yet; otherwise the
                    // duplicate warning is shown.
                    if (PluginAPI.Helpers.Net.IsLocalHost(Node) || rbOffLineInput.Checked || !PlantStructureAccess.PlantStructure.Contains<IController>(IPAddress.Parse(Node)))
                    {
                        try
                        {
                            machine.CreateController(ControllerName, Node, SystemID, ControllerType, "", RemotePath);
                        }
                        catch (DRAVEVIO.Robotics.Paint.IO.FileSystem.FTP.FtpException)
                        {
                            API.GUI.ShowMessageBox(Translation.GetString("textid3"), Translation.GetString("textid4"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning,
                                    MessageBoxDefaultButton.Button1);

                            // On an FTP failure the dialog stays open, so the user can try again
                            // or cancel.
                            return;
                        }

                        // The caller sees OK only after CreateController succeeds.
                        DialogResult = DialogResult.OK;
                        Close();
                    }
                    else
                    {
                        API.GUI.ShowMessageBox(Translation.GetString("textid1"), Translation.GetString("textid2"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning,
                                    MessageBoxDefaultButton.Button1);
                    }
                }
            }
        }

        #region Events
        private void OnAddController(object sender, EventArgs e)
        {
            AddController();
        }

        private void OnDoubleClick(object sender, EventArgs e)
        {
            AddController();
        }

        private void OnCancel(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvControllers.SelectedItems.Count > 0)
            {

                ControllerData data = lvControllers.SelectedItems[0].Tag as ControllerData;
                Node = data.HostMachine;
                SystemName = data.SystemName;
                // When the scan gives no controller name, the host address is used as the name.
                ControllerName = (data.ControllerName != "") ? data.ControllerName : data.HostMachine;
                ControllerType = data.ControllerType;
                Version = data.Version;
                SystemID = data.SystemId;
                RemotePath = data.RemotePath;
                btnAdd.Enabled = true;
            }
            else
            {
                // With nothing selected only offline input can still be added; all values are
                // cleared so an earlier selection cannot be added by accident.
                btnAdd.Enabled = rbOffLineInput.Checked;
                Node = "";
                SystemName = "";
                ControllerName = "";
                ControllerType = "";
                Version = null;
                SystemID = "";
                RemotePath = "";
            }
        }

        private void OnLoad(object sender, EventArgs e)
        { }

        private void OnScanClick(object sender, EventArgs e)
        {
            // Applies the options again from the current radio buttons before pinging; in
            // single-node mode this copies any later edit of the start address into the end field
            // that StartPing reads.
            SetSearchOptions(rbNetScanner.Checked, rbOffLineInput.Checked, rbOneIP.Checked, rbLocalHost.Checked);

            StartPing();
        }

        private void rbNetScanner_CheckedChanged(object sender, EventArgs e)
        {
            SetSearchOptions(true, false, false, false);
        }

        private void rbOneIP_CheckedChanged(object sender, EventArgs e)
        {
            SetSearchOptions(false, false, true, false);
        }

        private void rbRangeIP_CheckedChanged(object sender, EventArgs e)
        {
            // All flags false selects the final branch of SetSearchOptions: editable start and end
            // fields for a range.
            SetSearchOptions(false, false, false, false);
        }

        private void rbLocalHost_CheckedChanged(object sender, EventArgs e)
        {
            // Both single and localhost are set, but the localhost branch is tested first and so
            // takes effect.
            SetSearchOptions(false, false, true, true);
        }

        private void rbOffLineInput_CheckedChanged(object sender, EventArgs e)
        {
            // The type list is filled only the first time offline input is chosen; the empty check
            // stops items being added twice.
            if (rbOffLineInput.Checked && (cbRobotControllerTypes.Items.Count == 0))
            {
                int index;
                foreach (RobotControllerType ctrlType in PlantStructureFactory.RobotControllerTypes)
                {
                    index = cbRobotControllerTypes.Items.Add(ctrlType);
                    // An entry with type name IRC5, if present, is preselected; otherwise no entry
                    // is selected.
                    if (ctrlType.TypeName == "IRC5")
                    {
                        cbRobotControllerTypes.SelectedIndex = index;
                    }
                }
            }
            SetSearchOptions(false, true, true, false);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Branches are tested in order offline, netscanner, localhost, single, so an earlier flag
        /// wins when several are true.
        /// </summary>
        private void SetSearchOptions(bool netscanner, bool offline, bool single, bool localhost)
        {
            // Add depends on the real radio state and the current selection, not on the flags
            // passed in.
            btnAdd.Enabled = rbOffLineInput.Checked || (lvControllers.SelectedItems.Count > 0);
            btnScan.Enabled = !offline;
            ipOffLineInput.Visible = cbRobotControllerTypes.Visible = offline;
            label6.Visible = !netscanner;

            if (offline)
            {
                // Clearing the end field means a later range or single-node scan starts from an
                // empty end address until the field is set again.
                txtIPEnd.Text = "";
                txtIPStart.ReadOnly = true;
                txtIPStart.Visible = false;
                txtIPEnd.Visible = false;
                label5.Visible = false;
            }
            else if (netscanner)
            {
                txtIPEnd.Text = "";
                txtIPStart.ReadOnly = true;
                txtIPStart.Visible = false;
                txtIPEnd.Visible = false;
                label5.Visible = false;
            }
            else if (localhost)
            {
                // Local host mode fixes both ends to the local address, which gives a one-address
                // range in StartPing.
                txtIPStart.Text = txtIPEnd.Text = PluginAPI.Helpers.Net.LocalHost.ToString();
                txtIPStart.ReadOnly = true;
                txtIPStart.Visible = true;
                txtIPEnd.Visible = false;
                label5.Visible = false;
            }
            else if (single)
            {
                // Copies the start address now; OnScanClick calls this again before scanning so
                // later edits are picked up.
                txtIPEnd.Text = txtIPStart.Text;
                txtIPStart.ReadOnly = false;
                txtIPStart.Visible = true;
                txtIPEnd.Visible = false;
                label5.Visible = false;
            }
            else // multiple IPs
            {
                // Range mode keeps whatever addresses the fields already hold.
                txtIPStart.ReadOnly = false;
                txtIPStart.Visible = true;
                txtIPEnd.Visible = true;
                label5.Visible = true;
            }
        }
        #endregion
    }
}
