using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Pareto;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.DataGrid;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogCommon;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogHistogram;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogPareto;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogPareto.New;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.GraphControl;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.Model.Triggers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using Moq;
using Xunit;
using ZedGraph;
using Axis = DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.GraphControl.Axis;
using Graphs = DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.GraphControl.GraphControl;

namespace Database.Tests
{
    /// <summary>
    /// The event log views (auto-filter grid, histogram, Pareto page) and the signal analyzer's
    /// graphs, logger samples and triggers, without a database server.
    /// </summary>
    public class EventLogViewTests
    {
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static void Choose(DravevioDataGridView grid, string column, string choice)
        {
            ((AbstractDataGridViewAutoFilterColumnHeaderCell)grid.Columns[column].HeaderCell).ShowDropDownList();
            ListBox list = grid.Controls.OfType<ListBox>().Single(l => l.Visible);
            list.SelectedItem = list.Items.Cast<object>().Single(i => i.ToString() == choice);
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(list, new object[] { new KeyEventArgs(Keys.Enter) });
        }

        // Event view job: the header drop-downs filter the grid by a column's values, the filters
        // of several columns add up, and removing them shows every row again.
        [Fact]
        public void EventGrid_AutoFilterColumnsNarrowTheRowsTogether()
        {
            var tds = new EventLogTDS();
            tds.EventLogMessage.Rows.Add(1, DateTime.Now, "Robot1", "Motor on lost", 50204, 1, 4, "", 0);
            tds.EventLogMessage.Rows.Add(2, DateTime.Now, "Robot2", "Motor on lost", 50204, 1, 4, "", 0);
            tds.EventLogMessage.Rows.Add(3, DateTime.Now, "Robot2", "It's cold", 10011, 2, 1, "", 0);
            var source = new BindingSource { DataSource = tds, DataMember = "EventLogMessage" };
            using (var form = new Form { Size = new Size(900, 500) })
            {
                var grid = new DravevioDataGridView { Dock = DockStyle.Fill };
                form.Controls.Add(grid);
                grid.DataSource = source;
                form.Show();

                Choose(grid, "sourceDataGridViewTextBoxColumn", "Robot2");
                Assert.Equal(2, source.Count);
                Assert.Equal("2 of 3 records found", AbstractDataGridViewAutoFilterColumnHeaderCell.GetFilterStatus(grid));

                // The title list offers only what the source filter lets through, quotes included.
                Choose(grid, "titleDataGridViewTextBoxColumn", "It's cold");
                Assert.Equal(1, source.Count);
                Assert.Equal(3, (int)((System.Data.DataRowView)source[0])["EventLogMessageId"]);

                // Going back to (All) on the source keeps the title filter.
                Choose(grid, "sourceDataGridViewTextBoxColumn", "(All)");
                Assert.Equal(1, source.Count);

                AbstractDataGridViewAutoFilterColumnHeaderCell.RemoveFilter(grid);
                Assert.Equal(3, source.Count);
                Assert.Equal("", AbstractDataGridViewAutoFilterColumnHeaderCell.GetFilterStatus(grid));
            }
        }

        // Histogram job: the form's graph shows the periods as text labels under the bars.
        [Fact]
        public void Histogram_GraphIsSetUpForLabelledBars()
        {
            using (var form = new HistogramForm())
            {
                ZedGraphControl graph = Field<ZedGraphControl>(form, "zedGrapControl");
                Assert.Equal(AxisType.Text, graph.GraphPane.XAxis.Type);
                Assert.Equal("Event log Histogram", graph.GraphPane.Title.Text);
            }
        }

        // Pareto job: the page the event view's side panel opens exists under that name, and it
        // draws one bar series per source plus the cumulative share.
        [Fact]
        public void Pareto_PageIsFoundByItsNameAndDrawsBarsPerSource()
        {
            PluginInfo info = typeof(ParetoForm).GetCustomAttributes(typeof(PluginInfo), false).Cast<PluginInfo>().Single();
            Assert.Equal("Pareto analysis", info.AppName);

            var data = new ParetoDataCollection(DateTime.Now.AddDays(-1), DateTime.Now);
            data.Add(new ParetoData(50204, 7, Severity.Error, "Robot1"));
            data.Add(new ParetoData(50204, 3, Severity.Error, "Robot2"));
            data.Add(new ParetoData(10011, 2, Severity.Warning, "Robot2"));
            data.UpdateIndices();
            using (var control = new ParetoGraphControl())
            {
                control.Databind(data);
                GraphPane pane = Field<ZedGraphControl>(control, "zedGraphControl").GraphPane;
                Assert.Equal(new[] { "Robot1", "Robot2", "Percentage of total messages" }, pane.CurveList.Select(c => c.Label.Text));
                Assert.Equal(new[] { "50204", "10011" }, pane.XAxis.Scale.TextLabels);
            }
        }

        // Signal analyzer job: a log's samples framed in the graph view land inside it and are drawn.
        [Fact]
        public void SignalGraphs_FramedSamplesAreDrawnInsideTheView()
        {
            long start = new DateTime(2024, 1, 1, 12, 0, 0).Ticks;
            var axis = new Axis("Analog", Graphs.AxisType.Large);
            var graph = new AnalogGraph("Speed@Robot1", "Robot1", Color.Blue, "mm/s", axis);
            graph.Values = Enumerable.Range(0, 100).Select(i => new TimeAndValue(i % 10, start + i * TimeSpan.TicksPerSecond)).ToList();
            using (var control = new Graphs { Size = new Size(800, 400) })
            {
                control.AddGraph(graph);
                control.FrameAll();
                foreach (TimeAndValue value in new[] { graph.Values.First(), graph.Values.Last() })
                {
                    PointF p = axis.ToPixelCoordinate(value.Ticks, value.Value);
                    Assert.InRange(p.X, 0, 800);
                    Assert.InRange(p.Y, 0, 400);
                }
                Assert.Equal(0, graph.Min);
                Assert.Equal(9, graph.Max);

                using (var bitmap = new Bitmap(800, 400))
                {
                    control.DrawToBitmap(bitmap, new Rectangle(0, 0, 800, 400));
                    Assert.Contains(Enumerable.Range(0, 800).SelectMany(x => new[] { bitmap.GetPixel(x, 200), bitmap.GetPixel(x, 100) }), c => c.B > 200 && c.R < 50);
                }
            }
        }

        // Rule: a tag that delivers its changes is logged change by change, each change once.
        [Fact]
        public void Logger_BulkChangesAreLoggedOnceEach()
        {
            var logged = new LoggerObject(new Signal { Name = "Speed@Robot1" }, null);
            Assert.False(logged.IsExact);
            logged.SetChanges(new[] { new DataChange(DateTime.Now, 1.0), new DataChange(DateTime.Now, 2.0) });
            Assert.True(logged.IsExact);
            Assert.Equal(new object[] { 1.0, 2.0 }, logged.GetValuesToLog().Select(c => c.Value));
            Assert.Empty(logged.GetValuesToLog());
        }

        // Rule: once the logger has dropped a server's group (its last tag was removed), a tag of
        // that server added again gets a new group on the server, not the dropped one.
        [Fact]
        public void Logger_DroppedServerGroupIsMadeAnew()
        {
            var server = new Mock<IDataServer>();
            server.Setup(s => s.Name).Returns("Robot1");
            server.Setup(s => s.AddServerGroup("SignalLogger")).Returns(() => new Mock<IDataServerGroup>().Object);
            var host = new Mock<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IRobView> { DefaultValue = DefaultValue.Mock };
            host.Setup(h => h.PlantStructure.GetAllElements<IDataServer>()).Returns(new[] { server.Object });
            PropertyInfo api = typeof(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView).GetProperty("API");
            api.SetValue(null, host.Object);
            try
            {
                var groups = new ServerAndServerGroup();
                IDataServerGroup dropped = groups.GetGroup("Robot1");
                groups.Remove("Robot1");
                server.Verify(s => s.RemoveServerGroup(dropped));
                Assert.NotSame(dropped, groups.GetGroup("Robot1"));
            }
            finally
            {
                api.SetValue(null, null);
            }
        }

        // Rule: a trigger fires once when its condition becomes true, not on every matching sample.
        [Fact]
        public void Triggers_FireOnTheRisingEdgeOnly()
        {
            var signal = new Signal { Name = "Speed@Robot1" };
            var engine = new TriggerEngine();
            engine.AddTrigger(new AnalogTrigger(5.0, "Fast", SimpleTriggerOperators.morethan, signal));
            engine.AddTrigger(new AnalogTrigger(0.0, "Fast", SimpleTriggerOperators.lessthan, signal));
            var fired = new System.Collections.Generic.List<long>();
            engine.OnTrigger += (s, e) => fired.Add(e.TriggerTime);

            long t = 0;
            foreach (double value in new[] { 1.0, 6.0, 7.0, 2.0, 8.0 })
            {
                engine.CheckValueChange(signal, value, ++t);
            }
            engine.CheckValueChange(new Signal { Name = "Other@Robot1" }, 9.0, ++t);

            Assert.Single(engine.GetAllTriggers());
            Assert.Equal(new long[] { 2, 5 }, fired);
        }
    }
}
