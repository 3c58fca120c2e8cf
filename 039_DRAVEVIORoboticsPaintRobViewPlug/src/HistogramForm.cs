/*
 * Shows a ZedGraph bar histogram of event-log message counts for a month picked from the last
 * twelve, and drills down from days to hours to minutes by double-clicking a bar, with a back
 * button to step up again. Picking a month queues a thread-pool work item that reads the combo on
 * the UI thread, queries the broker, then marshals the button visibility and the graph rebuild
 * back with BeginInvoke. Every handler replaces m_currentHistogramData and the redraw reads it, so
 * the graph shows whichever collection was stored last. The source and severity filters from the
 * filter dialog go into every broker call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.GUI;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Histogram;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using ZedGraph;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogHistogram
{
    [PluginInfo("EventLog Histogram", "Technology Preview", "histogram.png", "brain32.png", PluginAPI.Attributes.Vendors.None,CreationData.ContextMenu)]    
    public class HistogramForm : DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.PluginBase
    {
        /// <summary>
        /// Collection currently drawn; it stays null until the first query returns, which the
        /// double-click handler checks for.
        /// </summary>
        private IHistogramDataCollection m_currentHistogramData;
        private IHistogramDataBroker m_histogramBroker;
        /// <summary>
        /// Toggled by the line-graph button; when true, each redraw adds the cumulative curve on
        /// the Y2 axis.
        /// </summary>
        private bool m_showLineCurve;
        /// <summary>
        /// Filter lists are null until the filter dialog returns OK, and they are passed unchanged
        /// to the broker and to the dialog.
        /// </summary>
        private List<string> m_sources;
        private List<Severity> m_severities;
        private System.ComponentModel.IContainer components;
        private ZedGraph.ZedGraphControl zedGrapControl;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripComboBox cmbMonth;
        private System.Windows.Forms.ToolStripButton btnBack;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnShowLineGraph;
        private System.Windows.Forms.ToolStripButton btnFilter;
       
        public HistogramForm()
        {
            // InitializeComponent must run first because SetupGraph configures the pane of the
            // ZedGraphControl it creates.
            InitializeComponent();
            SetupGraph();
            this.cmbMonth.SelectedIndexChanged += new System.EventHandler(this.cmbMonth_SelectedIndexChanged);
            this.zedGrapControl.DoubleClick += new System.EventHandler(this.zedGrapControl_DoubleClick);
            m_histogramBroker = EventLogBrokerFactory.Current.GetEventLogHistogramDataBroker();
        }

        protected override void OnLoad(System.EventArgs e)
        {
            DateTime now = DateTime.Now;
            // Each month is inserted at index 0 while stepping backwards, so after twelve inserts
            // the oldest month sits at index 0 and the current month at index 11; AddMonths
            // carries the year across a January boundary.
            for (int i = 1; i <= 12; i++)
            {
                cmbMonth.Items.Insert(0, new YearMonth(now.Year, (Month)now.Month));
                now = now.AddMonths(-1);
            }

            // Selecting the last item raises SelectedIndexChanged, which loads the current month.
            cmbMonth.SelectedIndex = 11;
        }

        protected override void OnPluginInit()
        {
            // Hands the toolbar to the plugin host as this plugin's menu.
            Plugin.Menu = toolStrip1;
        }

        private void cmbMonth_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Queued so that the broker query does not block the UI thread.
            ThreadPool.QueueUserWorkItem(SelectedMonthChanged);
        }

        private void SelectedMonthChanged(object obj)
        {
            YearMonth current = null;
            try
            {
                // This runs on a thread-pool thread, so the selected month is read on the UI thread
                // through Invoke before the broker is queried off it; Invoke throws when the form
                // was closed while this was queued.
                Invoke(new MethodInvoker(delegate() { current = cmbMonth.SelectedItem as YearMonth; }));
                // When the broker factory reports an error, nothing is queried and the previous
                // graph stays.
                if (EventLogBrokerFactory.Current.Error)
                {
                    return;
                }
                // Month-level overload, the same one Back uses to leave the hour view, which is
                // why the back button is hidden here.
                m_currentHistogramData = m_histogramBroker.GetData(current.Year, current.Month, m_sources, m_severities);
                SetBackButtonVisible(false);
                ForceGraphRedraw();
            }
            catch (Exception ex)
            {
                // Exceptions here, including Invoke on a closed form, are logged and swallowed; an
                // unhandled exception on a pool thread would end the process.
                Logger.Internal.LogException(ex);
            }

        }

        private void zedGrapControl_DoubleClick(object sender, EventArgs e)
        {
            double x, y;
            // Converts the screen mouse position to client coordinates and then to graph scale
            // values.
            zedGrapControl.GraphPane.ReverseTransform(zedGrapControl.PointToClient(Control.MousePosition), out x, out y);
            if (m_currentHistogramData != null)
            {
                // On a text axis the bars sit at x = 1, 2, 3…; for example, a click at x = 3.4
                // rounds to 3, which is index 2, the third bar. Empty bars are ignored.
                int i = ((int)(Math.Round(x))) - 1;                
                if (i >= 0 && i < m_currentHistogramData.Count && m_currentHistogramData[i].Count > 0)
                {
                    // The bar's Indicator (its day or hour number, also its label) replaces the
                    // index because the next query needs that number.
                    i = m_currentHistogramData[i].Indicator;
                    // The resolution is the bar's size: a day bar drills into that day's hours, an
                    // hour bar into that hour's minutes.
                    if (m_currentHistogramData.GetDataResolution() == HistogramResolution.Day)
                    {
                        m_currentHistogramData = m_histogramBroker.GetData(m_currentHistogramData.Year, m_currentHistogramData.Month, i ,m_sources,m_severities);                        
                    }
                    else if (m_currentHistogramData.GetDataResolution() == HistogramResolution.Hour)
                    {
                        m_currentHistogramData = m_histogramBroker.GetData(m_currentHistogramData.Year, m_currentHistogramData.Month, m_currentHistogramData.Day, i, m_sources, m_severities);
                    }

                    // On a minute bar neither branch runs, so the data stays the same and only the
                    // button and redraw are refreshed.
                    SetBackButtonVisible(true);   
                    ForceGraphRedraw();
                }
            }
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            // Back steps up one level; after minutes to hours the button stays visible because an
            // hours to days step remains.
            if (m_currentHistogramData.GetDataResolution() == HistogramResolution.Minute)
            {
                m_currentHistogramData = m_histogramBroker.GetData(m_currentHistogramData.Year, m_currentHistogramData.Month,m_currentHistogramData.Day,m_sources,m_severities);
                
            }
            else if (m_currentHistogramData.GetDataResolution() == HistogramResolution.Hour)
            {
                m_currentHistogramData = m_histogramBroker.GetData(m_currentHistogramData.Year, m_currentHistogramData.Month, m_sources, m_severities);                
                SetBackButtonVisible(false);   
            }

            ForceGraphRedraw();    
        }

        private void ForceGraphRedraw()
        {
            // The control's BeginInvoke lets pool threads call this; the delegate reads
            // m_currentHistogramData when it runs, not when it is queued.
            zedGrapControl.BeginInvoke(new MethodInvoker(delegate() 
                {
                    // Hiding Y2 and clearing the curves first is what removes the cumulative line
                    // after it is toggled off.
                    zedGrapControl.GraphPane.Y2Axis.IsVisible = false;
                    zedGrapControl.GraphPane.CurveList.Clear();
                    zedGrapControl.GraphPane.AddBar("Histogram", null, GetHistogramDataValues(), Color.Red);
                    zedGrapControl.GraphPane.XAxis.Scale.TextLabels = GetHistogramDataLabels();
                    if (m_showLineCurve)
                    {
                        AddPercentageCurve();
                    }

                    // AxisChange recomputes the scales for the new data before Invalidate
                    // repaints.
                    zedGrapControl.GraphPane.AxisChange();
                    SetXAxisTitle();
                    zedGrapControl.Invalidate();
                    this.Invalidate();               
                }));

        }

        private void AddPercentageCurve()
        {
            // Holds running totals, not percentages; for example, counts 2, 0, 5 become 2, 2, 7.
            double[] percentageData = new double[m_currentHistogramData.Count];
            double sum = 0;
            int i = 0;
            foreach(IHistogramData data in m_currentHistogramData)
            {
                sum += data.Count;
                percentageData[i++] = sum;
            }

            LineItem curve = zedGrapControl.GraphPane.AddCurve("Accumulated eventlog messages", null, percentageData, Color.DarkBlue, SymbolType.Default);
            // Plotted on Y2 so that the growing total does not squash the per-bar scale on Y.
            curve.IsY2Axis = true;
            curve.Line.IsAntiAlias = true;
            zedGrapControl.GraphPane.Y2Axis.IsVisible = true;   

        }

        private void SetupGraph()
        {
            zedGrapControl.GraphPane.Title.Text = "Event log Histogram";
            zedGrapControl.GraphPane.YAxis.Title.Text = "Number of eventlog messages";
            zedGrapControl.GraphPane.Y2Axis.Title.Text = "Total number of eventlog messages";
            // A text axis places the bars at ordinals labelled by TextLabels; the 90-degree angle
            // draws those labels vertically.
            zedGrapControl.GraphPane.XAxis.Type = AxisType.Text;
            zedGrapControl.GraphPane.XAxis.Scale.FontSpec.Angle = 90;
        }

        /// <summary>
        /// Builds the title from the resolution; for example, minutes at Hour 14 of Day 3 give
        /// "14:00 3 " followed by the month. Any other resolution leaves the title empty.
        /// </summary>
        private void SetXAxisTitle()
        {
            string title = "";
            if (m_currentHistogramData.GetDataResolution() == HistogramResolution.Minute)
            {
                title = String.Format("{0}:00 {1} {2}", m_currentHistogramData.Hour, m_currentHistogramData.Day, m_currentHistogramData.Month);
            }
            if (m_currentHistogramData.GetDataResolution() == HistogramResolution.Hour)
            {
                title = String.Format("{0} {1}", m_currentHistogramData.Day, m_currentHistogramData.Month);
            }
            if (m_currentHistogramData.GetDataResolution() == HistogramResolution.Day)
            {
                title = m_currentHistogramData.Month.ToString();
            }

            SetXAxisTitle(title);           
         }

        private void SetXAxisTitle(string text)
        {
            zedGrapControl.GraphPane.XAxis.Title.Text = text; 
        }

        /// <summary>
        /// Built in the same enumeration order as GetHistogramDataValues, so label i names bar i.
        /// </summary>
        private string[] GetHistogramDataLabels()
        {
            string[] labels = new string[m_currentHistogramData.Count];
            int i = 0;
            foreach(IHistogramData part in m_currentHistogramData)
            {
                labels[i++] = part.Indicator.ToString();
            }

            return labels;            
        }

        private double[] GetHistogramDataValues()
        {
            double[] values = new double[m_currentHistogramData.Count];
            int i = 0;
            foreach (IHistogramData part in m_currentHistogramData)
            {
                values[i++] = part.Count;
            }

            return values; 
        }

        private void SetBackButtonVisible(bool value)
        {
            // Marshalled through the form because SelectedMonthChanged calls this from a pool
            // thread.
            BeginInvoke(new MethodInvoker(delegate() { btnBack.Visible = value; }));
        }

        private void btnShowLineGraph_Click(object sender, EventArgs e)
        {
            m_showLineCurve = !m_showLineCurve;            
            ForceGraphRedraw();
        }

        private void btnFilter_Click(object sender, EventArgs e)
        {
            // The dialog is prefilled with the current lists; on OK the month is re-queried, which
            // also returns to the month view.
            SourceFilterForm filterForm = new SourceFilterForm(Plugin);
            filterForm.Databind(m_sources, m_severities);
            if(filterForm.ShowDialog() == DialogResult.OK)
            {
                m_severities = filterForm.Severities;
                m_sources = filterForm.Sources;
                cmbMonth_SelectedIndexChanged(this, new EventArgs());    
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// btnBack starts hidden and appears only after a drill-down.
        /// </summary>
        private void InitializeComponent()
        {
            this.zedGrapControl = new ZedGraph.ZedGraphControl();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.cmbMonth = new System.Windows.Forms.ToolStripComboBox();
            this.btnBack = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnShowLineGraph = new System.Windows.Forms.ToolStripButton();
            this.btnFilter = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();

            this.zedGrapControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.zedGrapControl.Location = new System.Drawing.Point(0, 0);
            this.zedGrapControl.Name = "zedGrapControl";
            this.zedGrapControl.ScrollGrace = 0;
            this.zedGrapControl.ScrollMaxX = 0;
            this.zedGrapControl.ScrollMaxY = 0;
            this.zedGrapControl.ScrollMaxY2 = 0;
            this.zedGrapControl.ScrollMinX = 0;
            this.zedGrapControl.ScrollMinY = 0;
            this.zedGrapControl.ScrollMinY2 = 0;
            this.zedGrapControl.Size = new System.Drawing.Size(1072, 724);
            this.zedGrapControl.TabIndex = 0;
            
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmbMonth,
            this.btnBack,
            this.toolStripSeparator1,
            this.btnShowLineGraph,
            this.btnFilter});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1072, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            
            this.cmbMonth.Name = "cmbMonth";
            this.cmbMonth.Size = new System.Drawing.Size(121, 25);
            this.cmbMonth.ToolTipText = "Select month to show";
            
            this.btnBack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnBack.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogHistogram.Properties.Resources.undo32;
            this.btnBack.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(23, 22);
            this.btnBack.Text = "Back to month view";
            this.btnBack.Visible = false;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            
            this.btnShowLineGraph.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnShowLineGraph.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogHistogram.Properties.Resources.chart_line32;
            this.btnShowLineGraph.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnShowLineGraph.Name = "btnShowLineGraph";
            this.btnShowLineGraph.Size = new System.Drawing.Size(23, 22);
            this.btnShowLineGraph.Text = "Show/Hide total curve";
            this.btnShowLineGraph.Click += new System.EventHandler(this.btnShowLineGraph_Click);
            
            this.btnFilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnFilter.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogHistogram.Properties.Resources.preferences32;
            this.btnFilter.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFilter.Name = "btnFilter";
            this.btnFilter.Size = new System.Drawing.Size(23, 22);
            this.btnFilter.Text = "Configure filter";

            this.btnFilter.Click += new System.EventHandler(this.btnFilter_Click);
            
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1072, 724);

            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.zedGrapControl);
            this.Name = "HistogramForm";
            this.Text = "HistogramForm";
            
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
