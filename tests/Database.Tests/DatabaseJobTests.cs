using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations.Infrastructure;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using DRAVEVIO.Robotics.Paint.Controls.Trend;
using DRAVEVIO.Robotics.Paint.RobView.Database;
using DRAVEVIO.Robotics.Paint.RobView.Database.ChangeLog;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Histogram;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogGridView;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogHistogram;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.GraphControl;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using Moq;
using ProductionLogControl;
using Xunit;
using ZedGraph;
using Severity = DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Severity;

namespace Database.Tests
{
    /// <summary>The trend, histogram, production chart and database jobs, without a server.</summary>
    public class DatabaseJobTests
    {
        private class Resolver : IManifestTokenResolver
        {
            public string ResolveManifestToken(System.Data.Common.DbConnection connection) => "2008";
        }

        static DatabaseJobTests()
        {
            // No server answers for the provider version here: the model is built for SQL Server 2008.
            DbConfiguration.Loaded += (s, e) => e.ReplaceService<IManifestTokenResolver>((r, k) => new Resolver());
            // The host's screen service (IGUI) names WPF's BitmapImage, which Mono lacks: an empty one stands in.
            var wpf = new Lazy<Assembly>(() =>
            {
                var a = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationCore"), AssemblyBuilderAccess.Run);
                a.DefineDynamicModule("PresentationCore").DefineType("System.Windows.Media.Imaging.BitmapImage", TypeAttributes.Public).CreateType();
                return a;
            });
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => e.Name.StartsWith("PresentationCore,") ? wpf.Value : null;
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static void Pump(int ms)
        {
            for (DateTime end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; Thread.Sleep(20)) Application.DoEvents();
        }

        // Trend job: samples all inside the shown window stay, so the device trend draws a line.
        [Fact]
        public void Trend_SamplesInsideTheWindowStayAndDrawALine()
        {
            var document = new AnalogDocument();
            var axis = new AnalogAxis("A", 0, 10);
            document.AddAxis(axis);
            var signal = new AnalogSignal("A1Fluid.Flow") { Axis = axis, Show = true };
            document.AddSignal(signal);
            DateTime now = DateTime.Now;
            foreach (int s in new[] { 15, 8, 5, 2 }) signal.AddSample(s % 10, now.AddSeconds(-s));

            document.CleanOldDataForAllSignals(now.AddSeconds(-10));
            Point[] points = signal.GetPointsForSignalGraph(now, now.AddSeconds(-10), 10, new Rectangle(0, 0, 100, 100));
            // The sample before the window stays too, so the line starts at the left edge.
            Assert.Equal(new[] { 0, 20, 50, 80 }, points.Select(p => p.X));

            document.CleanOldDataForAllSignals(now.AddSeconds(1));
            Assert.Single(signal.GetPointsForSignalGraph(now, now.AddSeconds(-10), 10, new Rectangle(0, 0, 100, 100)));
        }

        // Event view job: without a database, with the page inited before the host places it (as
        // the host does), the view binds its grid once the page is placed and lists each live
        // event a controller delivers through the event logger plug-in, one row each.
        [Fact]
        public void EventView_ListsEachLiveControllerEventWithoutDatabase()
        {
            var eventLog = new Mock<IEventLog>();
            var controller = new Mock<IController>();
            controller.Setup(c => c.EventLog).Returns(eventLog.Object);
            var machine = new Mock<IMachine>();
            machine.Setup(m => m.Controller).Returns(controller.Object);
            var host = new Mock<IRobView> { DefaultValue = DefaultValue.Mock };
            host.Setup(h => h.PlantStructure.GetAllElements<IMachine>()).Returns(new[] { machine.Object });
            // The view's load ends while the host places the page, which has no handle then
            // (placing it drops the one InitPlugin made, until the window shows it).
            var placing = new ManualResetEventSlim();
            var loaded = new ManualResetEventSlim();
            host.Setup(h => h.GUI.ShowProgress(It.IsAny<string>(), It.IsAny<IPlugin>(), It.IsAny<Control>(), It.IsAny<int>())).Callback(() => placing.Wait(10000));
            host.Setup(h => h.GUI.HideProgress(It.IsAny<IPlugin>())).Callback(() => loaded.Set());
            typeof(RobView).GetProperty("API").SetValue(null, host.Object);
            try
            {
                using (var window = new Form())
                using (var logger = new EventLogPlugin())
                using (var view = new EventLogGridViewForm())
                {
                    foreach (PluginBase plugin in new PluginBase[] { logger, view })
                    {
                        plugin.Plugin = new Mock<IPlugin>().Object;
                        typeof(PluginBase).GetMethod("InitPlugin", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(plugin, null);
                    }
                    for (int i = 0; i < 50 && !eventLog.Invocations.Any(c => c.Method.Name == "add_ElogMessage"); i++) Thread.Sleep(100);
                    window.Controls.Add(view);
                    placing.Set();
                    Assert.True(loaded.Wait(10000));
                    view.Show();
                    window.Show();

                    DateTime now = DateTime.Now;
                    foreach (int second in new[] { 0, 1, 2 })
                    {
                        eventLog.Raise(e => e.ElogMessage += null, controller.Object, DatabaseTests.Message(now.AddSeconds(second)));
                    }
                    var grid = Field<DataGridView>(view, "dgvEventLog");
                    for (int i = 0; i < 25 && grid.Rows.Count < 3; i++) Pump(200);
                    Assert.Same(Field<BindingSource>(view, "eventLogMessageBindingSource"), grid.DataSource);
                    Assert.Equal(new[] { now, now.AddSeconds(1), now.AddSeconds(2) }, grid.Rows.Cast<DataGridViewRow>().Select(r => (DateTime)((System.Data.DataRowView)r.DataBoundItem)["TimeStamp"]).OrderBy(t => t));
                }
            }
            finally
            {
                typeof(RobView).GetProperty("API").SetValue(null, null);
            }
        }

        private class Histograms : IHistogramDataBroker
        {
            public string Asked;
            private IHistogramDataCollection Data(string asked, IHistogramDataCollection data)
            {
                Asked = asked;
                for (int i = 0; i < 24; i++) ((HistogramDataCollection)data).Add(new HistogramData(i, 1));
                return data;
            }
            public IHistogramDataCollection GetData(int year, System.Collections.Generic.List<string> s, System.Collections.Generic.List<Severity> v) => Data("year", new HistogramDataCollection(year));
            public IHistogramDataCollection GetData(int year, Month month, System.Collections.Generic.List<string> s, System.Collections.Generic.List<Severity> v) => Data($"{month}", new HistogramDataCollection(year, month));
            public IHistogramDataCollection GetData(int year, Month month, int day, System.Collections.Generic.List<string> s, System.Collections.Generic.List<Severity> v) => Data($"{month} {day}", new HistogramDataCollection(year, month, day));
            public IHistogramDataCollection GetData(int year, Month month, int day, int hour, System.Collections.Generic.List<string> s, System.Collections.Generic.List<Severity> v) => Data($"{month} {day} {hour}:00", new HistogramDataCollection(year, month, day, hour));
        }

        // Histogram job: without a database the month view stays empty and the program runs on; a
        // double-click on day bar 10 shows that day's hours, Back the month's days.
        [Fact]
        public void Histogram_WithoutDatabaseRunsOnAndDrillsByBarSize()
        {
            using (var form = new HistogramForm())
            {
                form.Show();
                Pump(1000);
                Assert.Null(Field<IHistogramDataCollection>(form, "m_currentHistogramData"));

                var broker = new Histograms();
                typeof(HistogramForm).GetField("m_histogramBroker", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, broker);
                typeof(HistogramForm).GetField("m_currentHistogramData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, broker.GetData(2024, Month.December, null, null));
                ZedGraphControl graph = Field<ZedGraphControl>(form, "zedGrapControl");
                graph.GraphPane.XAxis.Scale.Min = 0;
                graph.GraphPane.XAxis.Scale.Max = 30;
                graph.GraphPane.AxisChange();
                Cursor.Position = graph.PointToScreen(Point.Round(graph.GraphPane.GeneralTransform(11, 1, CoordType.AxisXYScale)));
                typeof(HistogramForm).GetMethod("zedGrapControl_DoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { graph, EventArgs.Empty });
                Pump(300);
                Assert.Equal("December 10", broker.Asked);
                Assert.Equal("10 December", graph.GraphPane.XAxis.Title.Text);

                typeof(HistogramForm).GetMethod("btnBack_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });
                Pump(300);
                Assert.Equal("December", broker.Asked);
                Assert.Equal("December", graph.GraphPane.XAxis.Title.Text);
            }
        }

        // Histogram job: a month fetch still queued when the form is closed ends on its pool
        // thread without an exception, which would end the program.
        [Fact]
        public void Histogram_FetchQueuedWhenTheFormClosesEndsQuietly()
        {
            var form = new HistogramForm();
            form.Show();
            Pump(300);
            form.Close();
            Exception error = null;
            var fetch = new Thread(() =>
            {
                try { typeof(HistogramForm).GetMethod("SelectedMonthChanged", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null }); }
                catch (TargetInvocationException e) { error = e.InnerException; }
            });
            fetch.Start();
            Assert.True(fetch.Join(10000));
            Assert.Null(error);
        }

        // Production job: one job (JobComplete up, then down) gives one cycle-time bar.
        [Fact]
        public void Production_OneJobGivesOneBar()
        {
            var jobComplete = new Mock<IDataServerTag>();
            var cycleTime = new Mock<IDataServerTag>();
            cycleTime.Setup(t => t.Value).Returns("12,5");
            var group = new Mock<IDataServerGroup>();
            group.Setup(g => g.AddTag("IO.Output.JobComplete")).Returns(jobComplete.Object);
            group.Setup(g => g.AddTag("Rapid.pnttask.global.nLastCycleTime")).Returns(cycleTime.Object);
            var server = new Mock<IDataServer>();
            server.Setup(s => s.AddServerGroup(It.IsAny<string>())).Returns(group.Object);
            var machine = new Mock<IMachine>();
            machine.Setup(m => m.Controller.DataServer).Returns(server.Object);

            using (var control = new ProductionControl())
            {
                typeof(ProductionControl).GetProperty("Machine", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(control, machine.Object);
                foreach (object value in new object[] { true, false })
                {
                    jobComplete.Setup(t => t.Value).Returns(value);
                    jobComplete.Raise(t => t.OnDataChanged += null, jobComplete.Object);
                }
                CurveItem bars = Field<ZedGraphControl>(control, "zedGraphControl").GraphPane.CurveList.Single();
                Assert.Equal(1, bars.Points.Count);
                Assert.Equal(12.5, bars.Points[0].Y);
            }
        }

        // Change log job: without a database no broker is handed out, so a change batch saves
        // nothing and throws nothing (no forced operator warning).
        [Fact]
        public void ChangeLog_WithoutDatabaseHandsOutNoBroker()
        {
            Assert.True(ChangeLogBrokerFactory.Error);
            Assert.Null(ChangeLogBrokerFactory.GetBroker());
        }

        // Database Admin job: the page's two charts read empty logs instead of failing.
        [Fact]
        public void DatabaseAdmin_LogsReadEmptyWithoutDatabase()
        {
            Assert.Equal(0, EventLogBrokerFactory.Current.GetEventLogStatus().RowCount);
            Assert.Equal(0, SignalLogBrokerFactory.Current.GetBroker().GetSampleCount());
        }

        // RFID job: without a database the table's load ends with the error and the page stops
        // showing that it is loading.
        [Fact]
        public void Rfid_TableLoadEndsWithoutDatabase()
        {
            var host = new Mock<IRobView>();
            host.Setup(h => h.Config.GetUserDataSetting("RfidConnectionString")).Returns("Data Source=127.0.0.1,1;Initial Catalog=Rfid;Connect Timeout=1");
            typeof(RobView).GetProperty("API").SetValue(null, host.Object);
            try
            {
                var table = new DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid.RfidTableVm();
                System.Threading.Tasks.Task load = System.Threading.Tasks.Task.Run(() => table.GetData());
                Assert.True(((IAsyncResult)load).AsyncWaitHandle.WaitOne(60000));
                Assert.True(load.IsFaulted);
                Assert.False(table.IsLoading);
            }
            finally
            {
                typeof(RobView).GetProperty("API").SetValue(null, null);
            }
        }

        // Signal analyzer job: the analyzer reads the database the database settings'
        // SignalLogConnectionString names: loading a log's triggers connects there.
        [Fact]
        public void SignalAnalyzer_ReadsTheDatabaseTheSettingNames()
        {
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            var settings = DRAVEVIO.Robotics.Paint.RobView.Settings.GlobalSettings.Current[typeof(DatabaseSettings)];
            string saved = settings["SignalLogConnectionString"];
            settings["SignalLogConnectionString"] = "Data Source=127.0.0.1," + ((IPEndPoint)server.LocalEndpoint).Port + ";Initial Catalog=SignalLog;Connect Timeout=2";
            try
            {
                var connected = server.AcceptTcpClientAsync();
                typeof(TriggerEngineVm).GetMethod("Refresh", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new TriggerEngineVm(), null);
                Assert.True(connected.Wait(5000));
                connected.Result.Close();
            }
            finally
            {
                settings["SignalLogConnectionString"] = saved;
                server.Stop();
            }
        }

        private static XDocument Edmx(Action<System.Xml.XmlWriter> write)
        {
            var doc = new XDocument();
            using (var writer = doc.CreateWriter()) write(writer);
            return doc;
        }

        // Signal log job: the code-first model validates with the tables' names (those the create
        // scripts make), keys and column names, and each migration's target model loads; the last
        // one is the current model.
        [Fact]
        public void SignalLog_ModelValidatesAndMigrationTargetsLoad()
        {
            XDocument model;
            using (var context = new SignalLogContext("Data Source=127.0.0.1;Initial Catalog=SignalLog"))
            {
                model = Edmx(w => EdmxWriter.WriteEdmx(context, w));
            }
            string[] columns = model.Descendants().Where(e => e.Name.LocalName == "ScalarProperty").Select(e => (string)e.Attribute("Name") + "=" + (string)e.Attribute("ColumnName")).ToArray();
            Assert.Contains("Name=LogName", columns);
            Assert.Contains("Start=StartTimestamp", columns);
            Assert.Contains("Name=SignalName", columns);
            Assert.Contains("TriggerName=TriggerName", columns);
            Assert.DoesNotContain(columns, c => c.Contains("EntityKey"));
            var scripts = DRAVEVIO.Robotics.Paint.RobView.Settings.GlobalSettings.Current[typeof(SignalLogContext)].Settings.SettingsList;
            Assert.Equal(scripts.Where(t => t.Key.EndsWith("TableName")).Select(t => (string)t.Value).OrderBy(t => t),
                model.Descendants().Where(e => e.Name.LocalName == "EntitySet" && e.Attribute("Table") != null).Select(e => (string)e.Attribute("Table")).OrderBy(t => t));

            string[] targets = typeof(SignalLogContext).Assembly.GetTypes().Where(t => typeof(IMigrationMetadata).IsAssignableFrom(t))
                .OrderBy(t => ((IMigrationMetadata)Activator.CreateInstance(t)).Id).Select(t => ((IMigrationMetadata)Activator.CreateInstance(t)).Target).ToArray();
            Assert.Equal(3, targets.Length);
            XDocument last = null;
            foreach (string target in targets)
            {
                using (var zip = new GZipStream(new MemoryStream(Convert.FromBase64String(target)), CompressionMode.Decompress))
                {
                    last = XDocument.Load(zip);
                }
            }
            Assert.True(XNode.DeepEquals(model.Root, last.Root));
        }
    }
}
