using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.GUI;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Pareto;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogPareto.New;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogPareto
{
    /// <summary>
    /// The Pareto page that the event view's side panel opens ("Pareto analysis"): the most frequent
    /// event log message codes of a period, per source, with the running share of all messages.
    /// The period is picked in the tool bar, sources and severities in the event log's source filter.
    /// </summary>
    [PluginInfo("Pareto analysis", "Diagnostics", "Resources.TotalPareto.png", null, PluginAPI.Attributes.Vendors.DRAVEVIO)]
    public class ParetoForm : PluginBase
    {
        private IParetoDataBroker m_paretoBroker;
        private List<string> m_sources;
        private List<Severity> m_severities;
        private bool m_showLegend;

        private System.ComponentModel.IContainer components;
        private ParetoGraphControl paretoGraphControl;
        private ToolStrip toolStrip;
        private DateTimePicker dtpFrom;
        private DateTimePicker dtpTo;
        private ToolStripButton btnUpdate;
        private ToolStripButton btnFilter;
        private ToolStripButton btnStack;
        private ToolStripButton btnCluster;
        private ToolStripButton btnLegend;
        private ToolStripButton btnCopy;
        private ToolStripButton btnPrint;

        public ParetoForm()
        {
            InitializeComponent();
            dtpTo.Value = DateTime.Now;
            dtpFrom.Value = DateTime.Now.AddDays(-7);
            m_paretoBroker = EventLogBrokerFactory.Current.GetParetoDataBroker();
        }

        protected override void OnPluginInit()
        {
            Plugin.Menu = toolStrip;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            UpdateGraph();
        }

        /// <summary>
        /// Reads the counts of the chosen period on a pool thread and shows them.
        /// </summary>
        private void UpdateGraph()
        {
            DateTime from = dtpFrom.Value;
            DateTime to = dtpTo.Value;
            ThreadPool.QueueUserWorkItem(obj =>
            {
                if (EventLogBrokerFactory.Current.Error)
                {
                    return;
                }
                try
                {
                    IParetoDataCollection data = m_paretoBroker.GetParetoData(from, to, m_sources, m_severities);
                    BeginInvoke(new MethodInvoker(() => paretoGraphControl.Databind(data)));
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                }
            });
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            UpdateGraph();
        }

        private void btnFilter_Click(object sender, EventArgs e)
        {
            SourceFilterForm filterForm = new SourceFilterForm(Plugin);
            filterForm.Databind(m_sources, m_severities);
            if (filterForm.ShowDialog() == DialogResult.OK)
            {
                m_severities = filterForm.Severities;
                m_sources = filterForm.Sources;
                UpdateGraph();
            }
        }

        private void btnStack_Click(object sender, EventArgs e)
        {
            paretoGraphControl.SetStack();
        }

        private void btnCluster_Click(object sender, EventArgs e)
        {
            paretoGraphControl.SetCluster();
        }

        private void btnLegend_Click(object sender, EventArgs e)
        {
            m_showLegend = !m_showLegend;
            paretoGraphControl.ShowLegend(m_showLegend);
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            paretoGraphControl.Copy();
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            paretoGraphControl.Print();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private ToolStripButton CreateButton(string text, System.Drawing.Image image, EventHandler click)
        {
            ToolStripButton button = new ToolStripButton(text, image, click);
            button.DisplayStyle = ToolStripItemDisplayStyle.Image;
            button.ImageTransparentColor = System.Drawing.Color.Magenta;
            return button;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.paretoGraphControl = new ParetoGraphControl();
            this.toolStrip = new ToolStrip();
            this.dtpFrom = new DateTimePicker();
            this.dtpTo = new DateTimePicker();
            this.btnUpdate = CreateButton("Update", Properties.Resources.TotalPareto, btnUpdate_Click);
            this.btnFilter = CreateButton("Configure filter", Properties.Resources.preferences, btnFilter_Click);
            this.btnStack = CreateButton("Stacked bars", Properties.Resources.StackBars, btnStack_Click);
            this.btnCluster = CreateButton("Bars side by side", Properties.Resources.MultiBars, btnCluster_Click);
            this.btnLegend = CreateButton("Show/Hide legend", Properties.Resources.document_information32, btnLegend_Click);
            this.btnCopy = CreateButton("Copy to clipboard", Properties.Resources.clipboard_add32, btnCopy_Click);
            this.btnPrint = CreateButton("Print", Properties.Resources.printer32, btnPrint_Click);
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();

            this.dtpFrom.Format = DateTimePickerFormat.Short;
            this.dtpFrom.Width = 100;
            this.dtpTo.Format = DateTimePickerFormat.Short;
            this.dtpTo.Width = 100;

            this.toolStrip.Items.AddRange(new ToolStripItem[] {
                new ToolStripLabel("From"), new ToolStripControlHost(this.dtpFrom),
                new ToolStripLabel("To"), new ToolStripControlHost(this.dtpTo),
                this.btnUpdate, this.btnFilter, new ToolStripSeparator(),
                this.btnStack, this.btnCluster, this.btnLegend, new ToolStripSeparator(),
                this.btnCopy, this.btnPrint});
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Text = "toolStrip";

            this.paretoGraphControl.Dock = DockStyle.Fill;
            this.paretoGraphControl.Name = "paretoGraphControl";

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(897, 667);
            this.Controls.Add(this.paretoGraphControl);
            this.Controls.Add(this.toolStrip);
            this.Name = "ParetoForm";
            this.Text = "Pareto analysis";
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
