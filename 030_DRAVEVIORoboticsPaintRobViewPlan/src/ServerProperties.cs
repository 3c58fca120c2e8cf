/*
 * Lets the user scan network nodes for servers, pick one from a list and add it to a machine, or
 * replace an existing server with the chosen one. Scanning runs in stages. StartPing pings
 * addresses built from the IP boxes, and PingCompleted keeps the nodes that answered.
 * StartScanning then queues one thread-pool work item per registered scanner type, and each runs
 * ScanningThread over every answering node. Results collect in a shared locked list, while
 * ShowServers and UpdateScanButtonState post themselves to the UI thread to fill the list view and
 * re-enable scanning once the count of running scanners reaches zero. Selecting a row copies its
 * values into the dialog's properties, which AddServer checks before creating the server.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Paint.RobView.GUILibrary;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.Types;

#region Summary
// File: ServerProperties.cs
// Classes:
//  ServerProperties : Form
#endregion

namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructure.GUI
{
    #region Summary
    // Class: ServerProperties.
    // NameSpace: RobView.PlantStructure.GUI
    // Description: The dialog showed when a user scans for servers and adds one to a machine.
    #endregion
    public class ServerProperties : Form
    {
        /// <summary>
        /// Machine the chosen server is added to; also read for its existing server names and for
        /// the Controller and IPS addresses that ShowServers filters out.
        /// </summary>
        private IMachine m_parent;
        /// <summary>
        /// Server being edited, or null when adding a new one; AddServer deletes it from the
        /// machine before creating the new one.
        /// </summary>
        private ServerBase m_ModifiedServer;
        /// <summary>
        /// Number of scanner work items still running, set when a scan starts and decremented by
        /// each ScanningThread; guarded by lock(this) because pool threads and the UI thread both
        /// touch it. The scan button stays disabled while it is above zero.
        /// </summary>
        private int m_nScannerTypesCount;
        /// <summary>
        /// Nodes that answered the ping, written by PingCompleted before the scanners are queued
        /// and only read by them afterwards.
        /// </summary>
        private List<System.Net.IPAddress> m_ValidNodes;
        /// <summary>
        /// Results from all scanners for the current scan; every access locks this list because
        /// several ScanningThread items append to it while ShowServers enumerates it.
        /// </summary>
        private List<ServerLocationData> m_lstServerLocationData = new List<ServerLocationData>();
        private System.ComponentModel.Container components;
        /// <summary>
        /// Values of the chosen server, filled from the edited server in the constructor or from
        /// the selected row, and passed to CreateServer by AddServer.
        /// </summary>
        string m_strProtocol = "";
        string m_strServerName = "";
        string m_strDataProgId = "";
        string m_strAlarmProgId = "";
        string m_strNode = "";
        ServerTypes m_ServerType = ServerTypes.Unknown;

        #region Properties
        public string DataProgId
        {
            get { return m_strDataProgId; }
            private set { m_strDataProgId = value; }
        }

        public string AlarmProgId
        {
            get { return m_strAlarmProgId; }
            private set { m_strAlarmProgId = value; }
        }

        public string ServerName
        {
            get { return m_strServerName; }
            set { m_strServerName = value; }
        }

        public string Node
        {
            get { return m_strNode; }
            set { m_strNode = value; }
        }

        /// <summary>
        /// ConnectionName and Root read and write their text boxes directly, so they always carry
        /// what the user has typed.
        /// </summary>
        public string ConnectionName
        {
            get { return txtConnName.Text; }
            set { txtConnName.Text = value; }
        }

        public string Protocol
        {
            get { return m_strProtocol; }
            set { m_strProtocol = value; }
        }

        public ServerTypes ServerType
        {
            get { return m_ServerType; }
            set { m_ServerType = value; }
        }

        public string Root
        {
            get { return txtRoot.Text; }
            set { txtRoot.Text = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves m_parent and m_ModifiedServer null, so AddServer finds no machine and creates
        /// nothing.
        /// </summary>
        public ServerProperties()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Prefills the dialog from modifiedServer when it is a data or file server; a null or
        /// other server leaves the fields empty. Data servers bring both prog ids, file servers
        /// their root instead. Add stays disabled until a row is selected, and a connection name is
        /// generated only when none came from the edited server.
        /// </summary>
        public ServerProperties( IMachine parent, IServer modifiedServer)
        {
            InitializeComponent();
            m_parent = parent;
            m_ModifiedServer = modifiedServer as ServerBase;

            btnAddServer.Enabled = false;

            if (m_ModifiedServer is DataServerBase)
            {
                DataServerBase dsb = m_ModifiedServer as DataServerBase;
                ConnectionName = dsb.Name;
                ServerType = dsb.ServerType;
                Protocol = dsb.Protocol;
                Node = dsb.IPAddress;
                m_strDataProgId = dsb.DataProgId;
                m_strAlarmProgId = dsb.AlarmProgId;
            }
            else if (m_ModifiedServer is FileServerBase)
            {
                FileServerBase fsb = m_ModifiedServer as FileServerBase;
                ConnectionName = fsb.Name;
                ServerType = fsb.ServerType;
                Protocol = fsb.Protocol;
                Node = fsb.IPAddress;
                Root = fsb.Root;
            }

            // Both scan boxes start at the local host address, matching the single-node option
            // that InitializeComponent checks by default.
            txtIPStart.Text = txtIPEnd.Text = RobView.PluginAPI.Helpers.Net.LocalHost.ToString();

            if (string.IsNullOrEmpty(ConnectionName))
                txtConnName.Text = GetUniqueServerName();
        }
        #endregion

        #region Windows
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and places the controls and wires their events. The end address box, its label
        /// and the root input start hidden; SetSearchOptions shows the end box only for a range
        /// scan, and selection shows the root input only for a file server.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnAddServer = new System.Windows.Forms.Button();
            this.lvServers = new System.Windows.Forms.ListView();
            this.colServerType = new System.Windows.Forms.ColumnHeader();
            this.colServerName = new System.Windows.Forms.ColumnHeader();
            this.colProtocol = new System.Windows.Forms.ColumnHeader();
            this.colNode = new System.Windows.Forms.ColumnHeader();
            this.colDataProgId = new System.Windows.Forms.ColumnHeader();
            this.colAlarmProgId = new System.Windows.Forms.ColumnHeader();
            this.colRoot = new System.Windows.Forms.ColumnHeader();
            this.btnScanServers = new System.Windows.Forms.Button();
            this.txtConnName = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtIPEnd = new DRAVEVIO.Robotics.Paint.RobView.GUILibrary.IPAddressControl.IPAddressControl();
            this.txtIPStart = new DRAVEVIO.Robotics.Paint.RobView.GUILibrary.IPAddressControl.IPAddressControl();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.txtRoot = new System.Windows.Forms.TextBox();
            this.lblRoot = new System.Windows.Forms.Label();
            this.rbOneIP = new System.Windows.Forms.RadioButton();
            this.rbRangeIP = new System.Windows.Forms.RadioButton();
            this.rbLocalHost = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(847, 367);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 24);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(OnCancel);
            // 
            // btnAddServer
            // 
            this.btnAddServer.Location = new System.Drawing.Point(312, 14);
            this.btnAddServer.Name = "btnAddServer";
            this.btnAddServer.Size = new System.Drawing.Size(141, 24);
            this.btnAddServer.TabIndex = 25;
            this.btnAddServer.Text = "Add Selected Server";
            this.btnAddServer.Click += new System.EventHandler(this.btnAddServer_Click);
            // 
            // lvServers
            // 
            this.lvServers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colServerType,
            this.colServerName,
            this.colProtocol,
            this.colNode,
            this.colDataProgId,
            this.colAlarmProgId,
            this.colRoot});
            this.lvServers.FullRowSelect = true;
            this.lvServers.GridLines = true;
            this.lvServers.Location = new System.Drawing.Point(10, 44);
            this.lvServers.MultiSelect = false;
            this.lvServers.Name = "lvServers";
            this.lvServers.Size = new System.Drawing.Size(917, 238);
            this.lvServers.TabIndex = 24;
            this.lvServers.UseCompatibleStateImageBehavior = false;
            this.lvServers.View = System.Windows.Forms.View.Details;
            this.lvServers.DoubleClick += new System.EventHandler(this.lvServers_DoubleClick);
            this.lvServers.SelectedIndexChanged += new System.EventHandler(this.lvServers_SelectedIndexChanged);
            // 
            // colServerType
            // 
            this.colServerType.Name = "ServerType";
            this.colServerType.Text = "ServerType";
            this.colServerType.Width = 72;
            // 
            // colServerName
            // 
            this.colServerName.Name = "colServerName";
            this.colServerName.Text = "ServerName";
            this.colServerName.Width = 209;
            // 
            // colProtocol
            // 
            this.colProtocol.Name = "colProtocol";
            this.colProtocol.Text = "Protocol";
            // 
            // colNode
            // 
            this.colNode.Name = "colNode";
            this.colNode.Text = "Node Address";
            this.colNode.Width = 90;
            // 
            // colDataProgId
            // 
            this.colDataProgId.Name = "colDataProgId";
            this.colDataProgId.Text = "DataProgId";
            this.colDataProgId.Width = 200;
            // 
            // colAlarmProgId
            // 
            this.colAlarmProgId.Name = "colAlarmProgId";
            this.colAlarmProgId.Text = "AlarmProgId";
            this.colAlarmProgId.Width = 200;
            // 
            // colRoot
            // 
            this.colRoot.Name = "colRoot";
            this.colRoot.Text = "Root";
            this.colRoot.Width = 100;
            // 
            // btnScanServers
            // 
            this.btnScanServers.Location = new System.Drawing.Point(10, 288);
            this.btnScanServers.Name = "btnScanServers";
            this.btnScanServers.Size = new System.Drawing.Size(127, 24);
            this.btnScanServers.TabIndex = 23;
            this.btnScanServers.Text = "Scan For Servers";
            this.btnScanServers.Click += new System.EventHandler(this.btnScanServers_Click);
            // 
            // txtConnName
            // 
            this.txtConnName.Location = new System.Drawing.Point(109, 17);
            this.txtConnName.Name = "txtConnName";
            this.txtConnName.Size = new System.Drawing.Size(194, 20);
            this.txtConnName.TabIndex = 26;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(9, 17);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(144, 24);
            this.label3.TabIndex = 27;
            this.label3.Text = "Connection Name:";
            // 
            // txtIPEnd
            // 
            this.txtIPEnd.Location = new System.Drawing.Point(397, 292);
            this.txtIPEnd.Name = "txtIPEnd";
            this.txtIPEnd.Size = new System.Drawing.Size(110, 20);
            this.txtIPEnd.TabIndex = 31;
            this.txtIPEnd.Visible = false;
            // 
            // txtIPStart
            // 
            this.txtIPStart.Location = new System.Drawing.Point(221, 293);
            this.txtIPStart.Name = "txtIPStart";
            this.txtIPStart.Size = new System.Drawing.Size(110, 20);
            this.txtIPStart.TabIndex = 30;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(337, 296);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(54, 13);
            this.label5.TabIndex = 29;
            this.label5.Text = "Scan To :";
            this.label5.Visible = false;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(151, 296);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(64, 13);
            this.label6.TabIndex = 28;
            this.label6.Text = "Scan From :";
            // 
            // txtRoot
            // 
            this.txtRoot.Location = new System.Drawing.Point(511, 17);
            this.txtRoot.Name = "txtRoot";
            this.txtRoot.Size = new System.Drawing.Size(416, 20);
            this.txtRoot.TabIndex = 32;
            this.txtRoot.Visible = false;
            this.txtRoot.Text = "/";
            // 
            // lblRoot
            // 
            this.lblRoot.Location = new System.Drawing.Point(472, 17);
            this.lblRoot.Name = "lblRoot";
            this.lblRoot.Size = new System.Drawing.Size(33, 24);
            this.lblRoot.TabIndex = 33;
            this.lblRoot.Text = "Root:";
            this.lblRoot.Visible = false;
            // 
            // rbOneIP
            // 
            this.rbOneIP.AutoSize = true;
            this.rbOneIP.Checked = true;
            this.rbOneIP.Location = new System.Drawing.Point(12, 321);
            this.rbOneIP.Name = "rbOneIP";
            this.rbOneIP.Size = new System.Drawing.Size(81, 17);
            this.rbOneIP.TabIndex = 35;
            this.rbOneIP.TabStop = true;
            this.rbOneIP.Text = "Single node";
            this.rbOneIP.UseVisualStyleBackColor = true;
            this.rbOneIP.CheckedChanged += new System.EventHandler(this.rbOneIP_CheckedChanged);
            // 
            // rbRangeIP
            // 
            this.rbRangeIP.AutoSize = true;
            this.rbRangeIP.Location = new System.Drawing.Point(12, 344);
            this.rbRangeIP.Name = "rbRangeIP";
            this.rbRangeIP.Size = new System.Drawing.Size(93, 17);
            this.rbRangeIP.TabIndex = 36;
            this.rbRangeIP.Text = "Multiple nodes";
            this.rbRangeIP.UseVisualStyleBackColor = true;
            this.rbRangeIP.CheckedChanged += new System.EventHandler(this.rbRangeIP_CheckedChanged);
            // 
            // rbLocalHost
            // 
            this.rbLocalHost.AutoSize = true;
            this.rbLocalHost.Location = new System.Drawing.Point(12, 367);
            this.rbLocalHost.Name = "rbLocalHost";
            this.rbLocalHost.Size = new System.Drawing.Size(73, 17);
            this.rbLocalHost.TabIndex = 37;
            this.rbLocalHost.Text = "LocalHost";
            this.rbLocalHost.UseVisualStyleBackColor = true;
            this.rbLocalHost.CheckedChanged += new System.EventHandler(this.rbLocalHost_CheckedChanged);
            // 
            // ServerProperties
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(939, 402);
            this.Controls.Add(this.rbLocalHost);
            this.Controls.Add(this.rbRangeIP);
            this.Controls.Add(this.rbOneIP);
            this.Controls.Add(this.txtRoot);
            this.Controls.Add(this.lblRoot);
            this.Controls.Add(this.txtIPEnd);
            this.Controls.Add(this.txtIPStart);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtConnName);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btnAddServer);
            this.Controls.Add(this.lvServers);
            this.Controls.Add(this.btnScanServers);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(945, 434);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(945, 434);
            this.Name = "ServerProperties";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Available Servers";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Private Methods
        /// <summary>
        /// True when at least one of the two prog ids is non-empty; a server with neither is
        /// accepted by AddServer only as a file server.
        /// </summary>
        private bool DataOrAlarmOk()
        {
            return (!string.IsNullOrEmpty(m_strDataProgId) || !string.IsNullOrEmpty(m_strAlarmProgId));
          
        }

        /// <summary>
        /// A selection is valid when it has a prog id or is a file server, and also has a node and
        /// a connection name. A valid one replaces the edited server, if any, on the machine and
        /// closes with OK; an invalid one closes with Cancel. If m_parent is not a Machine, a valid
        /// selection does nothing and the dialog stays open.
        /// </summary>
        private void AddServer()
        {
            // Check if user has selected a server
            m_ValidSelection = (DataOrAlarmOk() || ServerType == ServerTypes.FileServer) && !string.IsNullOrEmpty(Node) && !string.IsNullOrEmpty(ConnectionName);

            if (m_ValidSelection == true)
            {
                Machine mac = m_parent as Machine;
                if (mac != null)
                {
                    if (m_ModifiedServer != null)
                        mac.DeleteServer(m_ModifiedServer);

                    mac.CreateServer(ServerType, ConnectionName, Protocol, DataProgId, AlarmProgId, Node, Root);

                    DialogResult = DialogResult.OK;
                    this.Close();
                }
            }
            else
            {
                DialogResult = DialogResult.Cancel;
                this.Close();
            }
        }

        /// <summary>
        /// Tries names Server&lt;n&gt; starting one past the current server count, comparing
        /// case-insensitively with every existing name. Example: servers Server1 and Server3 give
        /// count 2, so Server3 is tried first, clashes, and Server4 is returned. The search stops
        /// once n reaches 100 and returns the last name tried even if it clashed; with 99 or more
        /// servers the loop is skipped and Server&lt;count+1&gt; is returned as is.
        /// </summary>
        string GetUniqueServerName()
        {
            bool bUnique = false;
            int i = m_parent.Servers.Count + 1;
            string strResult = "Server" + i.ToString();

            while (!bUnique && i < 100)
            {
                // Post-increment: the name uses the current i, and i moves on for the next try.
                strResult = "Server" + i++.ToString();
                bUnique = true;
                foreach (IServer svr in m_parent.Servers)
                {
                    if (svr.Name.ToLower() == strResult.ToLower())
                    {
                        bUnique = false;
                        break;
                    }
                }
            }
            return strResult;
        }

        /// <summary>
        /// Runs on a thread-pool thread, one per scanner type. It creates that type's scanner,
        /// scans every answering node in turn, and appends non-empty results. Exceptions are
        /// logged, and the decrement below runs whether the scan succeeded, threw or had no
        /// scanner, so the button is re-enabled once every work item has finished.
        /// </summary>
        private void ScanningThread(object obj)
        {
            try
            {
                ServerScannerType sst = obj as ServerScannerType;
                if (sst != null)
                {
                    ServerScanner scanner = sst.CreateInstance();
                    if (scanner != null)
                    {
                        foreach (System.Net.IPAddress ipAdd in m_ValidNodes)
                        {
                            List<ServerLocationData> lst = scanner.Scan(ipAdd);
                            if ((lst != null) && (lst.Count > 0))
                            {
                                lock (m_lstServerLocationData)
                                {
                                    m_lstServerLocationData.AddRange(lst);
                                }
                                // Called after each node so servers appear while later nodes are
                                // still being scanned; ShowServers skips rows already listed.
                                ShowServers();
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Internal.LogException( ex);
            }

            lock (this)
            {
                m_nScannerTypesCount--;
            }

            UpdateScanButtonState();
        }


        private delegate void UpdateScanButtonStateDelegate();
        /// <summary>
        /// Off the UI thread the call reposts itself with BeginInvoke and returns, so the button is
        /// only touched on the UI thread.
        /// </summary>
        private void UpdateScanButtonState()
        {
            // marshal call
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new UpdateScanButtonStateDelegate(UpdateScanButtonState));
                return;
            }

            lock (this)
            {
                btnScanServers.Enabled = (m_nScannerTypesCount <= 0) ? true : false;
            }
        }

        /// <summary>
        /// Receives the nodes that answered the ping. With none, no scanner runs, so the counter is
        /// reset to zero here to re-enable the scan button.
        /// </summary>
        private void PingCompleted(List<System.Net.IPAddress> validNodes)
        {
            if (validNodes.Count > 0)
            {
                m_ValidNodes = validNodes;

                // start scan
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
            // Without Windows administrator rights a warning is logged and no scan starts, leaving
            // the button and list as they were.
            if (false == API.IsWindowsAdmin())
            {
                Operator.LogWarningMessage(true, Translation.GetString("ServerBrowser"), Translation.GetString("CurrentWindowsAdministrator"));
                return;
            }

            // Create a list of the IPAddresses to ping...
            byte[] staddr = txtIPStart.GetAddressBytes();
            byte[] endaddr = txtIPEnd.GetAddressBytes();
            byte[] amendaddr = txtIPStart.GetAddressBytes();

            List<System.Net.IPAddress> lsIPAddress = new List<System.Net.IPAddress>();

            for (int i = staddr[3]; i <= endaddr[3]; i++)
            {
                amendaddr[3] = (byte)i;
                lsIPAddress.Add(new System.Net.IPAddress(amendaddr));
            }

            if ((lsIPAddress.Count > 0) && (PlantStructureFactory.ServerScannerTypes.Count > 0))
            {
                // The counter is set before any scanner runs, so the button stays disabled through
                // both ping and scan; old rows are cleared for the new results.
                lock (this)
                {
                    m_nScannerTypesCount = PlantStructureFactory.ServerScannerTypes.Count;
                }

                UpdateScanButtonState();

                lvServers.Items.Clear();

                DRAVEVIO.Robotics.Paint.Net.Ping.ping(lsIPAddress, 500, null,new DRAVEVIO.Robotics.Paint.Net.Ping.AllCompletedCallback(PingCompleted));
            }
        }

        /// <summary>
        /// Clears the results of any earlier scan, then queues one ScanningThread per registered
        /// scanner type, passing the type as the state object. StartPing set the counter from this
        /// same collection's count.
        /// </summary>
        private void StartScanning()
        {
            try
            {
                if (m_ValidNodes.Count > 0)
                {
                    lock (m_lstServerLocationData)
                    {
                        m_lstServerLocationData.Clear();
                    }
                    // scan..
                    foreach (ServerScannerType sst in PlantStructureFactory.ServerScannerTypes)
                    {
                        ThreadPool.QueueUserWorkItem(new WaitCallback(ScanningThread), sst);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Internal.LogException( ex);
            }
        }

        private delegate void ShowServersDelegate();
        /// <summary>
        /// Runs on the UI thread, reposting itself otherwise. Because the shared list keeps growing
        /// during a scan, each call walks all of it and adds only rows whose key, the server name,
        /// is not yet listed, so a second server of the same name on another host is not shown.
        /// Servers hosted on the machine's Controller or IPS address are left out.
        /// </summary>
        private void ShowServers()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new ShowServersDelegate(ShowServers));
                return;
            }

            lock (m_lstServerLocationData)
            {
                // data that we don't have from before
                foreach (ServerLocationData sld in m_lstServerLocationData)
                {
                    if (lvServers.Items.ContainsKey(sld.ServerName) == true)
                    {
                        continue;
                    }
                    // check against the controller and IPS IP address
                    if ((m_parent.Controller != null) && (sld.HostMachine == m_parent.Controller.IPAddress))
                    {
                        continue;
                    }

                    if ((m_parent.IPS != null) && (sld.HostMachine == m_parent.IPS.IPAddress))
                    {
                        continue;
                    }

                    // The item key is the server name, which the ContainsKey check above relies
                    // on; the Tag keeps the full location data for selection.
                    ListViewItem lvi = lvServers.Items.Add(sld.ServerName, sld.ServerType.ToString(), 0);
                    lvi.SubItems.Add(sld.ServerName);
                    lvi.SubItems.Add(sld.Protocol);
                    lvi.SubItems.Add(sld.HostMachine);
                    lvi.SubItems.Add(sld.DataProgId);
                    lvi.SubItems.Add(sld.AlarmProgId);
                    lvi.SubItems.Add(sld.Root);
                    lvi.Tag = sld;
                }
            }
        }

        #endregion

        #region Event Handlers
        private System.Windows.Forms.ColumnHeader colDataProgId;
        private System.Windows.Forms.Button btnScanServers;
        private System.Windows.Forms.ColumnHeader colServerType;
        private System.Windows.Forms.ColumnHeader colNode;
        private System.Windows.Forms.ColumnHeader colServerName;
        private System.Windows.Forms.TextBox txtConnName;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ColumnHeader colAlarmProgId;
        private System.Windows.Forms.Button btnCancel;
        private GUILibrary.IPAddressControl.IPAddressControl txtIPEnd;
        private GUILibrary.IPAddressControl.IPAddressControl txtIPStart;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button btnAddServer;
        private System.Windows.Forms.ListView lvServers;
        /// <summary>
        /// Result of the last validity check in AddServer.
        /// </summary>
        private bool m_ValidSelection;
        private System.Windows.Forms.ColumnHeader colProtocol;
        private System.Windows.Forms.ColumnHeader colRoot;
        private TextBox txtRoot;
        private Label lblRoot;
        private RadioButton rbOneIP;
        private RadioButton rbRangeIP;
        private RadioButton rbLocalHost;


        /// <summary>
        /// Reapplies the mode of the checked radio button before pinging, so the address boxes
        /// match it whichever CheckedChanged handler ran last.
        /// </summary>
        private void btnScanServers_Click(object sender, System.EventArgs e)
        {
            try
            {
                SetSearchOptions(rbOneIP.Checked, rbLocalHost.Checked);
                StartPing();
            }
            catch (System.Exception ex)
            {
                Internal.LogException( ex);
            }
        }

        private void btnAddServer_Click(object sender, System.EventArgs e)
        {
           AddServer();
        }

        /// <summary>
        /// Copies the selected row's location data into the dialog's properties, which AddServer
        /// later validates and passes on. MultiSelect is off, so at most one row is selected.
        /// </summary>
        private void lvServers_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (lvServers.SelectedItems.Count > 0)
            {
                btnAddServer.Enabled = true;
                // get the selection
                ServerLocationData sld = (ServerLocationData)lvServers.SelectedItems[0].Tag;
                ServerName = sld.ServerName;
                Node = sld.HostMachine;
                ServerType = sld.ServerType;
                Protocol = sld.Protocol;
                DataProgId = sld.DataProgId;
                AlarmProgId = sld.AlarmProgId;
                Root = txtRoot.Text;

                // Only file servers use a root, so the input is shown just for them.
                if (ServerType == ServerTypes.FileServer)
                { 
                    RootInputVisible(true);
                }
                else
                {
                    RootInputVisible(false);
                }
            }
            else
            {
                // With no selection, every chosen value is cleared, including the connection name,
                // and adding is disabled. The event also comes with no selection when the user picks
                // another server, so the name is cleared only if nothing is selected once it is handled.
                Node = "";
                ServerType = ServerTypes.Unknown;
                Protocol = "";
                DataProgId = "";
                AlarmProgId = "";
                lvServers.BeginInvoke((MethodInvoker)delegate { if (lvServers.SelectedItems.Count == 0) ConnectionName = ""; });
                ServerName = "";
                Root = "";
                btnAddServer.Enabled = false;
                RootInputVisible(false);
            }
        }

        private void RootInputVisible(bool visible)
        {
            this.lblRoot.Visible = visible;
            this.txtRoot.Visible = visible;
        }

        /// <summary>
        /// Double-clicking a row adds it at once, the same as the Add button.
        /// </summary>
        private void lvServers_DoubleClick(object sender, System.EventArgs e)
        {
            AddServer();
        }

        private void OnCancel(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// A radio button raises CheckedChanged both when it is checked and when it is unchecked,
        /// so these handlers can also run for the option being left.
        /// </summary>
        private void rbOneIP_CheckedChanged(object sender, EventArgs e)
        {
            SetSearchOptions(true, false);
        }

        private void rbRangeIP_CheckedChanged(object sender, EventArgs e)
        {
            SetSearchOptions(false, false);
        }

        private void rbLocalHost_CheckedChanged(object sender, EventArgs e)
        {
            SetSearchOptions(true, true);
        }

        private void SetSearchOptions(bool single, bool localhost)
        {
            if (localhost)
            {
                txtIPStart.Text = txtIPEnd.Text = RobView.PluginAPI.Helpers.Net.LocalHost.ToString();
                txtIPStart.ReadOnly = true;
                txtIPStart.Visible = true;
                txtIPEnd.Visible = false;
                label5.Visible = false;
            }
            else
            {
                if(single)
                {
                    txtIPEnd.Text = txtIPStart.Text;
                    txtIPStart.ReadOnly = false;
                    txtIPStart.Visible = true;
                    txtIPEnd.Visible = false;
                    label5.Visible = false;
                }
                else
                {
                    txtIPStart.ReadOnly = false;
                    txtIPStart.Visible = true;
                    txtIPEnd.Visible = true;
                    label5.Visible = true;
                }
            }
        }
        #endregion
    }
}
