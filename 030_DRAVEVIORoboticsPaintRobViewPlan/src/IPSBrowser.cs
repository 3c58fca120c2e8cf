using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.Types;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;
using static DRAVEVIO.Robotics.Paint.Net.Ping;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Helpers.Net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Linq;
namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructure.GUI
{
	#region CLASS IPSBrowser
	/// <summary>
	/// Summary description for IPSBrowser.
	/// </summary>
	public partial class IPSBrowser : Form
    {
        #region private vars

        private string m_strNode = "";
        private Version m_Version;
        private int m_ProtocolVersion = -1;

        private List<IPSData> m_lstIPSData = new List<IPSData>();
        /// <summary>
        /// Number of scanner threads still running; guarded by lock(this).
        /// </summary>
        int m_nScannerTypesCount = 0;

        IMachine m_parent;
        /// <summary>
        /// Null until a ping finds at least one answering node.
        /// </summary>
        private List<IPAddress> m_ValidNodes;
        #endregion
        
        #region Ctor
        /// <summary>
        /// Constructor
        /// </summary>
        public IPSBrowser()
		{
			InitializeComponent();
            
			// Enable the Scan button, IP start and IP end default to the local host
            btnScanIPS.Enabled = true;

			btnAddIPS.Enabled = false;

            // The designer checks "Single node", so the first scan is of the local host.
            txtIPStart.Text = txtIPEnd.Text = LocalHost.ToString();
		}
        #endregion

        #region Databind
        /// <summary>
        /// Databind method to set IMachine into object
        /// </summary>
        /// <param name="machine">IMachine</param>
        public void Databind(IMachine machine)
        {
            m_parent = machine;
        }

        #endregion

        #region Properties
        /// <summary>
        ///		Gets or Sets IPS node
        /// </summary>
        public string Node
		{
			get{ return m_strNode; }
			internal set{ m_strNode = value; }
		}

		/// <summary>
		///		Gets or Sets IPS version
		/// </summary>
		public Version Version
		{
			get{ return m_Version; }
			internal set{ m_Version = value; }
		}

        /// <summary>
        ///		Gets or Sets IPS protocol version
        /// </summary>

        public int ProtocolVersion
        {
            get { return m_ProtocolVersion; }
            internal set { m_ProtocolVersion = value; }
        }
        #endregion

        #region IP Scan helpers
        /// <summary>
        ///		start the scan process
        /// </summary>
        private void StartScanning()
        {
            try
            {

                // m_ValidNodes is only assigned a non-empty list in PingCompleted before this
                // call.
                if (m_ValidNodes.Count > 0)
                {
                    //clear the list of IPS data found
                    lock (m_lstIPSData)
                        m_lstIPSData.Clear();

                    // Plugin manager returns the IPS Scanner Types that are used to 
                    // look for different types of IPS versions.
                    // for each ScannerType, spawn a thread on the thread pool to perform
                    //  the IPS scanning
                    foreach (IPSScannerType scanType in PlantStructureFactory.IPSScannerTypes)
                    {
                        // Scanner types run in parallel; they share m_ValidNodes for reading and
                        // m_lstIPSData under its lock.
                        ThreadPool.QueueUserWorkItem(ScanningThread, scanType);
                    }
                }

            }
            catch (Exception except)
            {
                Internal.LogException(except);
            }
        }

        /// <summary>
        /// A thread to start the scanning process of a particular scanner type
        /// </summary>
        /// <param name="obj">the scanner to be used</param>
		private void ScanningThread(object obj)
        {
            try
            {
                // first cast the parameter back to a scanner
                IPSScannerType pScanType = obj as IPSScannerType;

                if (pScanType != null)
                {


                    IPSScanner pIPSScanner = pScanType.CreateInstance();

                    if (pIPSScanner != null)
                    {
                        foreach (IPAddress address in m_ValidNodes)
                        {
                            //now perform the scan to look for IPSs with this format
                            List<IPSData> lstRetIPSData = pIPSScanner.Scan(address);
                            
                            // if any were found, update the found list
                            if (null != lstRetIPSData)
                            {
                                if (lstRetIPSData.Count > 0)
                                {
                                    // Several scanner threads append concurrently, so every access
                                    // to m_lstIPSData takes this lock.
                                    lock (m_lstIPSData)
                                        m_lstIPSData.AddRange(lstRetIPSData);
                                    // Refreshes after each address that returned results, so hosts
                                    // appear while the scan is still running.
                                    ShowIPS();
                                }
                            }

                        }


                    }

                }
            }
            catch (Exception except)
            {
                Internal.LogException(except);
            }
            finally
            {
                // Runs even when a scanner throws, so the counter always reaches zero and the scan
                // button comes back.
                lock (this)
                    m_nScannerTypesCount--;
                UpdateScanButtonState();

            }

           
        }

		private void UpdateScanButtonState()
		{
			// Called from worker threads. BeginInvoke queues the call on the UI thread and returns
			// without waiting.
			if(InvokeRequired)
			{
				BeginInvoke(new UpdateScanButtonStateDelegate(UpdateScanButtonState),new object[]{});
				return;
			}


            lock (this)
                btnScanIPS.Enabled = m_nScannerTypesCount <= 0;


		}

        private void PingCompleted(List<IPAddress> validNodes)
        {
            if (validNodes.Count > 0)
            {
                m_ValidNodes = validNodes;
                StartScanning();
            }
            else
            {
                // No node answered, so no scanner thread will run to decrement the counter; reset
                // it here or the scan button stays disabled.
                lock (this)
                    m_nScannerTypesCount = 0;
                UpdateScanButtonState();

            }

        }

        /// <summary>
        ///		start the ping process
        /// </summary>
        private void StartPing()
        {
            // start by checking Operator access level
            if (!API.IsWindowsAdmin())
            {
                // Without Windows administrator rights the scan is refused. The counter is
                // untouched, so the scan button stays enabled.
                Operator.LogWarningMessage(
                      true,
                      Translation.GetString("IPSBroswer"),
                      Translation.GetString("CurrentWindowsAdministrator")
                      );
                return;
            }
			

			// Indexing [3] assumes a four-byte IPv4 address from the control.
			byte []bytesIPStart = txtIPStart.GetAddressBytes();

			byte [] bytesIPend = txtIPEnd.GetAddressBytes();
       
			// A separate copy of the start bytes whose last byte is overwritten for each address
			// in the range.
			byte[] IP = txtIPStart.GetAddressBytes();

			List<IPAddress> validNodes = new List<IPAddress>();

	
			for (int nIp = bytesIPStart[3]; nIp<= bytesIPend[3]; nIp++)
			{
				IP[3] = (byte)nIp;
				validNodes.Add(new IPAddress(IP));

			}

		
			// With no scanner types nothing happens, and the previous results stay in the list.
			if(validNodes.Count>0 && PlantStructureFactory.IPSScannerTypes.Count > 0)
			{
				//set the number of scanning threads active based on the number of 
				//IPS scanner types are known
				lock (this)
				m_nScannerTypesCount = PlantStructureFactory.IPSScannerTypes.Count;
				// The count is above zero here, so this disables the scan button for the duration
				// of the scan.
				UpdateScanButtonState();
                lvIPS.Items.Clear();

                // PingCompleted receives the nodes that answered; only those are handed to the
                // scanners.
                ping(validNodes, 500, null, PingCompleted);

	

			}
            

        }

		/// <summary>
		/// Show all new found IPS host machines.
		/// </summary>
		private void ShowIPS()
        {
  
			if(InvokeRequired)
			{
				BeginInvoke(new ShowIPSDelegate(ShowIPS));
				return;
			}

			// The whole list is rebuilt from m_lstIPSData on every refresh. The key check keeps
			// one row per host, so when several scanner types report the same host, the entry
			// added first wins.
			lvIPS.Items.Clear();
				
			ListViewItem lvItem;
			lock(m_lstIPSData)
			{
				foreach (IPSData ipsdata in m_lstIPSData)
				{
					if(lvIPS.Items.ContainsKey(ipsdata.HostMachine)==false)
					{
						lvItem = lvIPS.Items.Add(ipsdata.HostMachine,ipsdata.HostMachine,0);
						lvItem.SubItems.Add(ipsdata.Version.ToString());
						lvItem.SubItems.Add(ipsdata.ProtocolVersion.ToString());
						// The IPSData kept in Tag is what the selection handler reads back.
						lvItem.Tag = ipsdata;
					}
				}
			}
        }
        #endregion
        
        #region Add IPS
        /// <summary>
        /// Add an new IPS host coordinate to project model
        /// </summary>
        private void AddIPS()
        {
            // update the Node
            if (rbOffLineInput.Checked)
            {
                // In offline mode the typed address replaces any node taken from the list
                // selection.
                Node = ipOffLineInput.IPAddress.ToString();
            }

            if (!string.IsNullOrEmpty(Node))
            {
                // Only a Machine set through Databind is handled; otherwise nothing is added and
                // the dialog stays open. The local host may be added even if it is already
                // configured, any other node only if no IIPS with that node exists yet.
                Machine machine = m_parent as Machine;
                // creat new IPS in model
                if (machine != null)
                {
                    // Check to see that the IPS does not already exist on another machine.
                    if (DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Helpers.Net.IsLocalHost(Node) || (PlantStructureAccess.PlantStructure.Contains<IIPS>(Node) == false))
                    {
                        // create a new IPS with the selected node (even if old state info is read, it won't be overwritten, because PlantStructure::Add(IPS) checks this)
                        machine.CreateIPS(Node);
                        // The caller sees OK only after an IPS was created; Cancel closes without
                        // setting DialogResult here.
                        DialogResult = DialogResult.OK;
                        Close();
                    }
                    else
                    {
                        API.GUI.ShowMessageBox(
                            "The selected IPS is already configured in another machine.\nYou cannot define a new machine with the same IPS",
                            "Duplicate configuration",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Exclamation,
                            MessageBoxDefaultButton.Button1);
                    }                
                }
            }
        }
        #endregion
        
        #region Events
        /// <summary>
        ///		cancel button click event
        /// </summary>
        private void btnCancel_Click (object sender, EventArgs e)
        {
            Close();
        }


        /// <summary>
        ///		scan button click event
        /// </summary>
        private void btnScan_Click (object sender, EventArgs e)
        {
            // set valid options based on which search option is selected
            SetSearchOptions(rbOffLineInput.Checked, rbOneIP.Checked, rbLocalHost.Checked);
            // Reapplies the mode from the radio buttons first, so in single mode the end address
            // matches the start before the range is built.
            StartPing();
        }

        private void btnAdd_Click (object sender, System.EventArgs e)
        {
            AddIPS();
        }

        private void lvIPS_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (lvIPS.SelectedItems.Count > 0)
            {
                // set the node & version to that of the selected host machine 
                IPSData ipsData = (IPSData)lvIPS.SelectedItems[0].Tag;
                Node = ipsData.HostMachine;
                Version = ipsData.Version;
                ProtocolVersion = ipsData.ProtocolVersion;
                btnAddIPS.Enabled = true;
            }
            else
            {
                // Without a selection, adding stays possible only for a typed offline address.
                btnAddIPS.Enabled = rbOffLineInput.Checked;
                // Empty node, null version and -1 mark "nothing selected", the same as the initial
                // field values.
                Node = "";
                Version = null;
                ProtocolVersion = -1;
            }
        }

        private void lvIPS_DoubleClick(object sender, System.EventArgs e)
        {
            AddIPS();
        }

        private void rbOneIP_CheckedChanged(object sender, System.EventArgs e)
        {
            SetSearchOptions(false, true, false);
        }

        private void rbRangeIP_CheckedChanged(object sender, System.EventArgs e)
        {
            SetSearchOptions(false, false, false);
        }

        private void rbLocalHost_CheckedChanged(object sender, System.EventArgs e)
        {
            // single is also true here, but the localhost branch is tested first.
            SetSearchOptions(false, true, true);
        }

        private void rbOffLineInput_CheckedChanged(object sender, System.EventArgs e)
        {
            // The offline branch is tested before the others, so the single flag has no effect.
            SetSearchOptions(true, true, false);
        }

        /// <summary>
        /// Enable\disable those GUI controls based on the selected IPS search option
        /// </summary>
        /// <param name="offline">Bool value representing whether offline option is selected</param>
        /// <param name="single">Bool value representing whether Single node option is selected</param>
        /// <param name="localhost">Bool value representing whether LocalHost option is selected</param>
        private void SetSearchOptions(bool offline, bool single, bool localhost)
        {
            // Add needs either offline mode or a selected host.
            btnAddIPS.Enabled = (rbOffLineInput.Checked || (lvIPS.SelectedItems.Count > 0));
            
            if(offline)
            {
                btnScanIPS.Enabled = false;
                // binary offline input control
                ipOffLineInput.Visible = true;
                
                // in off-line mode, we hide all the txtIPStart/txtIPEnd controls
                txtIPEnd.Text = "";
                txtIPStart.ReadOnly = true;
                txtIPStart.Visible = false;
                txtIPEnd.Visible = false;
                label5.Visible = false;
            }
            else if(localhost)
            {
                btnScanIPS.Enabled = true;
                ipOffLineInput.Visible = false;

                // in localhost mode, we show a read-only txtIPStart, hide txtIPEnd
                // and just set the value to LocalHost (aka 127.0.0.1)
                txtIPStart.Text = txtIPEnd.Text = LocalHost.ToString();
                txtIPStart.ReadOnly = true;
                txtIPStart.Visible = true;
                txtIPEnd.Visible = false;
                label5.Visible = false;
            }
            else if(single)
            {
                btnScanIPS.Enabled = true;
                ipOffLineInput.Visible = false;

                // in single node we use the same value for start & end
                // and hide the end so the user can only input one start IP
                // value
                txtIPEnd.Text = txtIPStart.Text;
                txtIPStart.ReadOnly = false;
                txtIPStart.Visible = true;
                txtIPEnd.Visible = false;
                label5.Visible = false;
            }
            else
            {
                // in multiple node we display both start and end
                // and therefore multiple IP nodes
                btnScanIPS.Enabled = true;
                ipOffLineInput.Visible = false;

                txtIPStart.ReadOnly = false;
                txtIPStart.Visible = true;
                txtIPEnd.Visible = true;
                label5.Visible = true;
            }
        }
        #endregion

        private void txtIPStart_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter)
            {
                // Enter in the start field behaves like the scan button.
                SetSearchOptions(rbOffLineInput.Checked, rbOneIP.Checked, rbLocalHost.Checked);
                StartPing();
            }
        }

        #region delegates

        private delegate void UpdateScanButtonStateDelegate();
        private delegate void ShowIPSDelegate();

        #endregion
    }
	#endregion
}
