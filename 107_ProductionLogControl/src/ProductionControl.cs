/*
 * Charts the most recent robot cycle times as a bar graph inside a designer-placed control. The
 * machine is bound either through a machine selector, shown at init when UseGlobalMachineSelector
 * is true, or by matching MachineName against the plant structure. Assigning Machine drops the
 * previous data-server group and registers a new group holding a JobComplete tag and a
 * last-cycle-time tag. Each true JobComplete value appends the current cycle time to a rolling
 * list and redraws the chart. Selector changes assign Machine on a thread-pool thread, not on the
 * caller's thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeConverters;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using ZedGraph;

namespace ProductionLogControl
{
    [ControlInfo("DRAVEVIO ProductionControl", "Controller Related", "DRAVEVIO AS, Robotics")]
    public partial class ProductionControl : ControlBase, IMachineTypeConverterUser
    {
        /// <summary>
        /// Data-server variable paths read from the controller; both tags are added to the same
        /// group so they can be removed together.
        /// </summary>
        private const string JobCompleteVariableName = "IO.Output.JobComplete";
        private const string LastCycleTimeVariableName = "Rapid.pnttask.global.nLastCycleTime";

        /// <summary>
        /// Sets the x-axis range and the trim threshold. Because trimming checks Count &gt; 15
        /// before adding, the list settles at 16 values, not 15.
        /// </summary>
        private const short m_numberOfColumns = 15;
        private readonly List<double> m_cycleTimes = new List<double>();

        private IMachine m_machine = null;
        private string m_machineName;
        private IDataServer m_dataServer;
        private IDataServerTag m_jobCompleteTag;
        private IDataServerTag m_lastCycleTimeTag;
        private IDataServerGroup m_dataServerGroup;

        private bool _useGlobalMachineSelector = false;
        private IMachineSelector m_machineSelector;

        public ProductionControl()
        {
            InitializeComponent();
            SetupGraph();
        }

        private void SetupGraph()
        {
            GraphPane graphPane = zedGraphControl.GraphPane;
            graphPane.Title.Text = Translation.GetString("#rv001");
            graphPane.YAxis.Title.Text = Translation.GetString("#rv002");
            zedGraphControl.GraphPane.XAxis.IsVisible = false;
            zedGraphControl.GraphPane.Title.IsVisible = false;
        }

        protected override void OnInitControl()
        {
            // Shows the selector only if none was assigned beforehand, the flag is on and the
            // control is running outside the designer.
            if (m_machineSelector == null && _useGlobalMachineSelector && !DesignMode)
            {
                MachineSelector = API.PlantStructure.Selector.ShowMachineSelector(this);
            }
        }

        public IMachineSelector MachineSelector
        {
            get => m_machineSelector;
            set
            {
                // Unsubscribing the old selector first means reassigning the same selector does
                // not leave a duplicate handler.
                if (m_machineSelector != null)
                {
                    m_machineSelector.SelectedChangedEvent -= m_machineSelector_SelectedMachineChangedEvent;
                }

                m_machineSelector = value;

                if (m_machineSelector == null)
                {
                    return;
                }

                // Not reached for null, so clearing the selector leaves the current Machine bound.
                ControllerSelectorChanged();
            }
        }

        private void ControllerSelectorChanged()
        {
            m_machineSelector.SelectedChangedEvent += m_machineSelector_SelectedMachineChangedEvent;
            // Fires the handler once with the current selection, so the chart binds immediately
            // instead of waiting for the first change.
            m_machineSelector_SelectedMachineChangedEvent(this, new MachineSelectorEventArgs(m_machineSelector.Selected));
        }

        private void m_machineSelector_SelectedMachineChangedEvent(object sender, MachineSelectorEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(obj => { Machine = e.Machine; });
        }

        [Description("Set this to True if it should be possible to change machine using the machine selector.\n" +
            "If set to False, it is not possible to change machine in runmode, and the machine is then set by the MachineName property.")]
        [DesignerVisible(true)]
        public bool UseGlobalMachineSelector
        {
            get => _useGlobalMachineSelector;
            set => _useGlobalMachineSelector = value;
        }

        [DesignerVisible(true)]
        [TypeConverter(typeof(IMachineTypeConverter))]
        public string MachineName
        {
            get => m_machineName;
            set
            {
                m_machineName = value;
                // With the global selector on, the name is only stored; the selector decides the
                // machine.
                if (!_useGlobalMachineSelector)
                {
                    MachineChanged();
                }
            }
        }

        public IMachine Machine
        {
            get => m_machine;
            set
            {
                // Runs before the new value is checked, so assigning null also detaches the old
                // tags and leaves nothing subscribed.
                RemoveOldDataServerTags();
                m_machine = value;

                if (m_machine != null && m_machine.Controller != null)
                {
                    m_dataServer = m_machine.Controller.DataServer;
                    m_dataServerGroup = m_dataServer.AddServerGroup("ProductionLogControl");

                    m_jobCompleteTag = m_dataServerGroup.AddTag(JobCompleteVariableName);
                    m_jobCompleteTag.OnDataChanged += m_jobCompleteTag_OnDataChanged;

                    m_lastCycleTimeTag = m_dataServerGroup.AddTag(LastCycleTimeVariableName);
                    // Activated only after both tags exist, so the last-cycle-time tag is
                    // registered before any JobComplete change can read it.
                    m_dataServerGroup.Active = true;
                }
            }
        }

        private void RemoveOldDataServerTags()
        {
            // The JobComplete tag is the marker for an existing group; the fields are not reset
            // afterwards.
            if (m_jobCompleteTag != null)
            {
                m_jobCompleteTag.OnDataChanged -= m_jobCompleteTag_OnDataChanged;
                m_dataServerGroup.RemoveAllTags();
                m_dataServer.RemoveServerGroup(m_dataServerGroup);
            }
        }

        private void m_jobCompleteTag_OnDataChanged(IDataServerTag tag)
        {
            try
            {
                // One job is one rising edge of JobComplete; the falling edge adds nothing.
                if (!Convert.ToBoolean(tag.Value)) return;
                // Example: with 16 stored values the oldest is removed and the new one added,
                // keeping 16; from 15 the add gives 16.
                if (m_cycleTimes.Count > m_numberOfColumns) m_cycleTimes.RemoveAt(0);
                // Commas become dots before the invariant parse, so "12,5" and "12.5" both give
                // 12.5. Parse failures land in the catch below and are logged.
                m_cycleTimes.Add(double.Parse(m_lastCycleTimeTag.Value.ToString().Replace(",", "."), CultureInfo.InvariantCulture));
                RefreshGraph();
            }
            catch (Exception ex) 
            {
                Logger.Internal.LogException(ex);
            }
        }

        private void RefreshGraph()
        {
            // Both lists are cleared because the bar labels live in GraphObjList; without this,
            // labels from earlier refreshes would pile up.
            zedGraphControl.GraphPane.CurveList.Clear();
            zedGraphControl.GraphPane.GraphObjList.Clear();
            BarItem myBar = zedGraphControl.GraphPane.AddBar(Translation.GetString("#rv003"), null, System.Drawing.Color.Red);
            double cycleCounter = 0;
            foreach (double cycleTime in m_cycleTimes)
            {
                double newCycleTime = cycleTime;
                // Bars sit at x = 0, 1, 2 …, oldest value first.
                myBar.AddPoint(cycleCounter++, newCycleTime);
            }
            BarItem.CreateBarLabels(zedGraphControl.GraphPane, false, "0.000");
            // The X scale is set after AxisChange so autoscaling cannot override it. The fixed
            // range −1 to 16 keeps bar positions and widths stable as the list fills.
            zedGraphControl.GraphPane.AxisChange();
            zedGraphControl.GraphPane.XAxis.Scale.Min = -1;
            zedGraphControl.GraphPane.XAxis.Scale.Max = m_numberOfColumns + 1;
            zedGraphControl.Invalidate();
        }

        private void MachineChanged()
        {
            if (DesignMode) return;
            try
            {
                if (API.PlantStructure != null)
                {
                    IList<IMachine> machines = API.PlantStructure.GetAllElements<IMachine>();

                    foreach (IMachine t in machines)
                    {
                        // Every matching name reassigns Machine, so the last match wins. Without a
                        // match, the current Machine is kept.
                        if (t.Name == m_machineName) Machine = t;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        public IPlantStructure PlantStructure => API.PlantStructure;

        protected override void Dispose(bool disposing)
        {
            // Detaches the data-server tags before the base control is disposed.
            RemoveOldDataServerTags();
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (m_machineSelector != null)
            {
                m_machineSelector.SelectedChangedEvent -= m_machineSelector_SelectedMachineChangedEvent;
            }
            base.Dispose(disposing);
        }
    }
}
