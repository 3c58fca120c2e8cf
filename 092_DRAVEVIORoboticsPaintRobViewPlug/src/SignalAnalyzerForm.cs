using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.GraphControl;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.GUI;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.Model;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer
{
    /// <summary>
    /// The Signal Analyzer page: the logger (signals to log into the signal log database, start and
    /// stop, triggers), the graphs of the latest log with its trigger events and value search, and
    /// the XY plot of two of its signals.
    /// </summary>
    [PluginInfo("Signal Analyzer", "Diagnostics", "Resources.signalAnalyzer24.png", null, PluginAPI.Attributes.Vendors.DRAVEVIO)]
    public class SignalAnalyzerForm : PluginBase
    {
        private static readonly Color[] GraphColors = { Color.Blue, Color.Red, Color.Green, Color.DarkOrange, Color.Purple, Color.Brown };

        private LoggerViewModel _loggerViewModel;
        private readonly TriggerEngineVm _triggerEngineVm = new TriggerEngineVm();

        private TabControl tabControl;
        private TabPage tabLogger;
        private TabPage tabGraphs;
        private TabPage tabXy;
        private ToolStrip toolStrip;
        private ToolStripButton btnTriggers;
        private ToolStripButton btnRefresh;
        private ElementHost loggerHost;
        private LoggerControl loggerControl;
        private GraphControl.GraphControl graphControl;
        private ElementHost triggerHost;
        private XyPlotControl xyPlotControl;

        public SignalAnalyzerForm()
        {
            InitializeComponent();
        }

        protected override void OnPluginInit()
        {
            Plugin.Menu = toolStrip;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                _loggerViewModel = new LoggerViewModel();
                loggerControl.Databind(_loggerViewModel);
            }
            catch (Exception ex)
            {
                PluginAPI.Logger.Internal.LogException(ex);
            }
            RefreshLog();
        }

        /// <summary>
        /// Loads the latest log into the graphs, the trigger and search view and the XY plot.
        /// </summary>
        private void RefreshLog()
        {
            Task.Run(() =>
            {
                try
                {
                    using (SignalLogContext context = new SignalLogContext())
                    {
                        Log log = context.Log.OrderByDescending(x => x.LogId).FirstOrDefault();
                        if (log == null)
                        {
                            return;
                        }
                        DateTime start = new DateTime(log.Start);
                        DateTime end = log.End != null ? new DateTime(log.End.Value) : DateTime.Now;
                        Axis analogAxis = new Axis("Analog", GraphControl.GraphControl.AxisType.Large);
                        Axis digitalAxis = new Axis("Digital", GraphControl.GraphControl.AxisType.Digital);
                        var graphs = log.Signal.ToList().Select((signal, i) =>
                        {
                            Graph graph = signal.SignalType == SignalType.Digital
                                ? (Graph)new DigitalGraph(signal.Name, signal.GetServerName(), GraphColors[i % GraphColors.Length], "", digitalAxis)
                                : new AnalogGraph(signal.Name, signal.GetServerName(), GraphColors[i % GraphColors.Length], "", analogAxis);
                            graph.Values = signal.GetValues(log, start, end);
                            return graph;
                        }).ToList();
                        this.BeginInvokeCheckDisposed(() =>
                        {
                            graphControl.ClearGraphs();
                            graphs.ForEach(graphControl.AddGraph);
                            graphControl.FrameAll();
                        });
                        _triggerEngineVm.SetLogId(log.LogId);
                        xyPlotControl.UpdateData(start, end);
                    }
                }
                catch (Exception ex)
                {
                    PluginAPI.Logger.Internal.LogException(ex);
                }
            });
        }

        private void btnTriggers_Click(object sender, EventArgs e)
        {
            if (_loggerViewModel == null)
            {
                return;
            }
            using (TriggerConfigForm form = new TriggerConfigForm(_loggerViewModel.TriggerEngineViewModel))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    TriggerViewModel trigger = form.MakeTrigger();
                    if (trigger.Trigger != null)
                    {
                        _loggerViewModel.TriggerEngineViewModel.AddTrigger(trigger.Trigger);
                    }
                }
            }
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            RefreshLog();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                loggerControl.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.toolStrip = new ToolStrip();
            this.btnTriggers = new ToolStripButton("Triggers...", null, btnTriggers_Click);
            this.btnRefresh = new ToolStripButton("Refresh", null, btnRefresh_Click);
            this.tabControl = new TabControl();
            this.tabLogger = new TabPage("Logger");
            this.tabGraphs = new TabPage("Graphs");
            this.tabXy = new TabPage("XY plot");
            this.loggerHost = new ElementHost();
            this.loggerControl = new LoggerControl();
            this.graphControl = new GraphControl.GraphControl();
            this.triggerHost = new ElementHost();
            this.xyPlotControl = new XyPlotControl();
            this.SuspendLayout();

            this.toolStrip.Items.AddRange(new ToolStripItem[] { this.btnTriggers, this.btnRefresh });

            this.loggerHost.Dock = DockStyle.Fill;
            this.loggerHost.Child = this.loggerControl;
            this.tabLogger.Controls.Add(this.loggerHost);

            this.triggerHost.Dock = DockStyle.Right;
            this.triggerHost.Width = 300;
            this.triggerHost.Child = new TriggerViewerControl(_triggerEngineVm);
            this.graphControl.Dock = DockStyle.Fill;
            this.tabGraphs.Controls.Add(this.graphControl);
            this.tabGraphs.Controls.Add(this.triggerHost);

            this.xyPlotControl.Dock = DockStyle.Fill;
            this.tabXy.Controls.Add(this.xyPlotControl);

            this.tabControl.Dock = DockStyle.Fill;
            this.tabControl.TabPages.AddRange(new[] { this.tabLogger, this.tabGraphs, this.tabXy });

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1011, 600);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.toolStrip);
            this.Name = "SignalAnalyzerForm";
            this.Text = "Signal Analyzer";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
