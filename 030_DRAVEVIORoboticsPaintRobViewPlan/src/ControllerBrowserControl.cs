/*
 * Lists controllers found by a background scan and turns a row click into a controller created on
 * the bound machine. Loading the control queues the scan on the thread pool, and the results are
 * posted back to refill the list. Column clicks re-sort the list through the shared sorter.
 * Selecting a row locks the list, creates the controller on a worker task, raises
 * ControllerSelected on success, and then unlocks the list. Databind should run before a row is
 * picked, because creation uses the machine it stored.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess;

namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructure.GUI
{
    public partial class ControllerBrowserControl : UserControl
    {
        /// <summary>
        /// Target machine for new controllers; it stays null until Databind runs.
        /// </summary>
        private Machine m_machine = null;

        /// <summary>
        /// Raised through BeginInvokeCheckDisposed, and only after CreateController reports
        /// success.
        /// </summary>
        public event EventHandler ControllerSelected;

        private ControllerListViewColumnSorter _columnSorter = new ControllerListViewColumnSorter();
        
        public ControllerBrowserControl()
        {
            InitializeComponent();
            this.lvControllers.ColumnClick += new ColumnClickEventHandler(lvControllers_ColumnClick);
            // With this sorter assigned, Sort orders the rows by the column last passed to
            // SetColumn.
            this.lvControllers.ListViewItemSorter = _columnSorter;
        }
        private void lvControllers_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            _columnSorter.SetColumn(e.Column);
            lvControllers.Sort();
        }
        public void Databind(Machine machine)
        {
            m_machine = machine;
        }

        protected override void OnLoad(EventArgs e)
        {
            this.ShowControllers();
        }

        private void ShowControllers()
        {
            // Scanning runs off the UI thread so the control stays responsive; the list only
            // changes once the results are posted back.
            System.Threading.ThreadPool.QueueUserWorkItem((obj) =>
                {
                    ControllerBrowserController.ScanAllControllerScannerType();

                    List<ControllerData> cDatas = ControllerBrowserController.ScanAllControllerScannerType();
                    ShowControllers(cDatas);
                });
        }
        
        private void ShowControllers(List<ControllerData> controllerDatas)
        {
            // A ListView may only be touched on its own thread, so the refill is posted through
            // BeginInvokeCheckDisposed.
            this.BeginInvokeCheckDisposed(new Action(() =>
            {
                lvControllers.Items.Clear();
                foreach (ControllerData data in controllerDatas)
                {
                    // Rows are keyed by SystemId, so a later result with the same id is skipped
                    // and the first one stays.
                    if (!lvControllers.Items.ContainsKey(data.SystemId))
                    {
                        ListViewItem item = lvControllers.Items.Add(data.SystemId, data.ControllerType, 0);
                        item.SubItems.Add(data.HostMachine);
                        item.SubItems.Add(data.ControllerName);
                        item.SubItems.Add(data.SystemName);
                        item.SubItems.Add(data.Version.ToString());
                        item.Tag = data;
                    }
                }
            }));
        }

        private void lvControllers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The handler detaches itself so that the selection clearing done after the add does
            // not fire it again and start a second creation.
            lvControllers.SelectedIndexChanged -= lvControllers_SelectedIndexChanged;
            if (lvControllers.SelectedItems.Count > 0)
            {
                lvControllers.Enabled = false;
                ControllerData controllerData = ((ControllerData)lvControllers.SelectedItems[0].Tag);

                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        AddController(controllerData);
                    }
                    finally
                    {
                        this.BeginInvokeCheckDisposed(() =>
                        {
                            lvControllers.Enabled = true;
                            // The clear runs before the handler is reattached, so it raises no
                            // event, and the same row can then be picked again.
                            lvControllers.SelectedIndices.Clear();
                            lvControllers.SelectedIndexChanged += lvControllers_SelectedIndexChanged;
                        });
                    }
                });
            }
        }

        private void AddController(ControllerData controllerData)
        {
            if (ControllerBrowserController.CreateController(this.m_machine, controllerData))
            {
                this.FireControllerEvent();
            }
        }

        private void FireControllerEvent()
        {
            if (ControllerSelected != null)
            {
                this.BeginInvokeCheckDisposed(() => { ControllerSelected(this, new EventArgs()); });
            }
        }
    }
}
