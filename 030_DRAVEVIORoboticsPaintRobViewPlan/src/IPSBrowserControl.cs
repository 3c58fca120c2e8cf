/*
 * Shows IPS instances found by scanning the IP address of the bound machine's controller, and
 * creates an IPS on that machine when a row is picked. Each Databind starts a thread-pool scan. A
 * scan counter stops the results of an older scan from replacing newer ones. Results are posted to
 * the UI thread to refill the list, and a successful creation raises IPSSelected.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess;

namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructure.GUI
{
    public partial class IPSBrowserControl : UserControl
    {
        private Machine m_machine = null;
        /// <summary>
        /// Id of the newest scan; it is volatile because worker threads read it while Databind
        /// writes it.
        /// </summary>
        private volatile int m_scanId = 0;
        
        public IPSBrowserControl()
        {
            InitializeComponent();
        }

        public void Databind(Machine machine)
        {
            m_machine = machine;
            ShowIPS();
        }

        private void ShowIPS()
        {
            // Example: two quick Databind calls start scans 1 and 2; if scan 1 finishes last, 1 !=
            // 2 and its list is dropped.
            int scanId = ++m_scanId;
            System.Threading.ThreadPool.QueueUserWorkItem((obj) =>
            {
                if ((m_machine != null) && (m_machine.Controller != null))
                {
                    // If IPAddress.Parse rejects the controller address or the scan throws, the
                    // exception is swallowed and the list stays unchanged.
                    try
                    {
                        IPAddress ip = IPAddress.Parse(m_machine.Controller.IPAddress);

                        List<IPSData> ipcDatas = ControllerBrowserController.ScanIPS(ip);
                        if (scanId == m_scanId)
                            ShowIPS(ipcDatas);
                    }
                    catch (Exception)
                    {
                    }
                }
            });
        }

        private void ShowIPS(List<IPSData> ipsList)
        {
            if (IsDisposed)
                return;
            BeginInvoke(new MethodInvoker(() =>
            {
                lvIPS.Items.Clear();
                foreach (IPSData data in ipsList)
                {
                    // Rows are keyed by HostMachine, so a repeated host keeps only its first
                    // entry.
                    if (!lvIPS.Items.ContainsKey(data.HostMachine))
                    {
                        ListViewItem item = lvIPS.Items.Add(data.HostMachine, data.HostMachine, 0);
                        item.SubItems.Add(data.Version.ToString());
                        item.SubItems.Add(data.ProtocolVersion.ToString());
                        item.Tag = data;
                    }
                }
            }));
        }

        private void lvIPS_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Creation runs here on the UI thread, so the control does not respond until CreateIPS
            // returns.
            if (lvIPS.SelectedItems.Count > 0)
            {
                IPSData data = ((IPSData)lvIPS.SelectedItems[0].Tag);
                AddIPS(data);
            }
        }

        private void AddIPS(IPSData ipsData)
        {
            if (ControllerBrowserController.CreateIPS(this.m_machine, ipsData))
            {
                this.FireIPSEvent();
            }
        }

        public event EventHandler IPSSelected;
        private void FireIPSEvent()
        {
            if (IPSSelected != null)
            {
                IPSSelected(this, new EventArgs());
            }
        }
    }
}
