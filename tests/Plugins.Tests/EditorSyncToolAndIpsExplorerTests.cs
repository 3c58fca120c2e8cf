using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Local;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsExplorer;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.VersionControlEditor;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Config;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Discovery;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Internals;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.License;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.ChangeLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Custom;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.JobQueue;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.VersionControl;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using DRAVEVIO.Robotics.Paint.RobView.Replica;
using Moq;
using Xunit;

namespace Plugins.Tests
{
    /// <summary>
    /// The host with the main window the GUI library's file trees check before they touch a node;
    /// everything else is the test host.
    /// </summary>
    class WindowHost : IRobView, IInternals, IGUIInternal
    {
        private readonly IRobView _host;
        private Form _mainWindow;

        public WindowHost(IRobView host)
        {
            _host = host;
        }

        public IGUIInternal GUIInternal => this;
        public void LogUserChange(List<ChangeLogEntry> entries) { }
        public readonly List<string> OperatorMessages = new List<string>();
        public void LogOperatorMessage(bool forceShow, Severity severity, string source, string message, params object[] args) { OperatorMessages.Add(severity + " " + string.Format(message, args)); }
        public void LogOperatorMessage(Severity severity, string source, string message, params object[] args) { }

        public Form MainWindow
        {
            get
            {
                if (_mainWindow == null)
                {
                    _mainWindow = new Form();
                    var handle = _mainWindow.Handle;
                }
                return _mainWindow;
            }
        }

        public IPlantStructure PlantStructure => _host.PlantStructure;
        public IGUI GUI => _host.GUI;
        public IUAS UAS => _host.UAS;
        public IConfig Config => _host.Config;
        public IDiscovery Discovery => _host.Discovery;
        public IPlugins Plugins => _host.Plugins;
        public IUserPlugins UserPlugins => _host.UserPlugins;
        public IControls Controls => _host.Controls;
        public ILicense License => _host.License;
        public bool InitializeFinishedAndWaitingForUAS => true;
        public Version Version => new Version(1, 0);
        public string TargetPath => AppDomain.CurrentDomain.BaseDirectory;
        public string DataPath => Path.GetTempPath();
        public CultureInfo ExportCultureInfo => CultureInfo.InvariantCulture;
        public bool IsWindowsAdmin() => false;
        public void BeginInvoke(Action action) => action();
    }

    public partial class PluginTests
    {
        [Fact]
        public void LoaderFindsTheSyncToolEditorsIpsExplorerAndProductionPlugins()
        {
            foreach (Type plugin in new[] { typeof(SyncToolForm), typeof(VersionControlEditor), typeof(MainForm),
                typeof(IpsExplorer), typeof(ProductionPlugin) })
            {
                Assert.True(plugin.IsSubclassOf(typeof(PluginBase)), plugin.Name);
                Assert.Single(plugin.GetCustomAttributes(typeof(PluginInfo), true));
            }
        }

        [Fact]
        public void GenericEditorOpensEditsAndSavesAReplicaFile()
        {
            string saved = null;
            var file = MemoryFile("/PROG/MAIN.MOD", "MODULE MAIN\r\nPROC main()\r\nIF a THEN\r\nb;\r\nENDIF\r\nENDPROC\r\nENDMODULE", t => saved = t);
            string settings = Path.Combine(Path.GetTempPath(), "gfe-" + Guid.NewGuid().ToString("N"));
            var controller = new GenericEditorController(null);
            using (var editor = new ScintillaTextEditor())
            {
                try
                {
                    editor.LoadSettings(settings, "settings.xml");
                    editor.SetText(controller.LoadFile(file.Object));
                    editor.SetLanguageByFileName("MAIN.MOD");
                    Assert.True(File.Exists(Path.Combine(settings, "settings.xml")));

                    // Format re-indents the routine one level inside the module and the IF block
                    // one more, with the indent width detected from the file (none: 0 → 4 spaces).
                    editor.UseTabs = false;
                    editor.Indentation.IndentWidth = 4;
                    editor.AutoFormat();
                    Assert.True(editor.UndoRedo.CanUndo);
                    controller.SaveFile(file.Object, editor.Text);
                }
                finally
                {
                    Directory.Delete(settings, true);
                }
            }
            Assert.Equal("MODULE MAIN\r\n    PROC main()\r\n        IF a THEN\r\n            b;\r\n        ENDIF\r\n    ENDPROC\r\nENDMODULE", saved);
        }

        private static Mock<IVersionControlFile> Version(string author, string sha, string content = null)
        {
            var version = new Mock<IVersionControlFile>();
            version.Setup(v => v.AuthorName).Returns(author);
            version.Setup(v => v.VersionId).Returns(sha);
            version.Setup(v => v.FilePath).Returns("prog/a.mod");
            version.Setup(v => v.Comment).Returns("c " + sha);
            version.Setup(v => v.LastModified).Returns(new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.Zero));
            version.Setup(v => v.Content).Returns(content);
            return version;
        }

        /// <summary>A plug-in form over the window host; the returned host is set back afterwards.</summary>
        private static IRobView UseWindowHost(bool versionControlRunning)
        {
            IRobView previous = RobView.API;
            var config = new Mock<IConfig>();
            config.Setup(c => c.VersionControlRunning).Returns(versionControlRunning);
            Mock.Get(previous).Setup(h => h.Config).Returns(config.Object);
            Mock.Get(previous).Setup(h => h.UAS).Returns(new Mock<IUAS>().Object);
            RobView.API = new WindowHost(previous);
            return previous;
        }

        private static void Pump(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(done());
        }

        [Fact]
        public void VersionControlEditorShowsTheHistoryAndRestoresAnOlderVersion()
        {
            IRobView previous = UseWindowHost(true);
            try
            {
                var replica = new Mock<IReplica>();
                replica.Setup(r => r.Name).Returns("rob1");
                replica.Setup(r => r.VersionControlGetHistory("/PROG/A.MOD", false)).Callback(() =>
                {
                    foreach (var v in new[] { Version("operator", "sha2"), Version("External", "sha1") })
                        replica.Raise(r => r.VersionControlFoundFileInHistory += null, new VersionControlFoundFileInHistoryEventArgs(v.Object));
                });
                replica.Setup(r => r.VersionControlGetFileFromHistory("/PROG/A.MOD", "sha1")).Returns(Version("External", "sha1", "v1").Object);
                string restored = null;
                replica.Setup(r => r.Save(It.IsAny<string>(), It.IsAny<Stream>()))
                    .Callback<string, Stream>((p, s) => restored = p + ":" + new StreamReader(s).ReadToEnd());

                using (var editor = new VersionControlEditor())
                {
                    var handle = editor.Handle;
                    editor.ShowHistory(replica.Object, "/PROG/A.MOD", false);
                    Pump(() => DataSourceManager.Ready && DataSourceManager.Main.Rows.Count == 2);

                    DataTable history = DataSourceManager.Main;
                    Assert.Equal(new[] { "operator", "External" }, history.Rows.Cast<DataRow>().Select(r => (string)r[DataSourceManager.UserColumnName]));
                    Assert.Equal(new[] { "False", "False" }, history.Rows.Cast<DataRow>().Select(r => (string)r[DataSourceManager.DeletedColumnName]));

                    // Restore writes the older version back to the file as the tree spells it.
                    editor.RestoreVersion(history.Rows[1]);
                    Assert.Equal("/PROG/A.MOD:v1", restored);
                }
            }
            finally
            {
                RobView.API = previous;
            }
        }

        [Fact]
        public void VersionControlEditorListsNothingWhileVersionControlIsOff()
        {
            IRobView previous = UseWindowHost(false);
            try
            {
                var replica = new Mock<IReplica>(MockBehavior.Strict);
                replica.Setup(r => r.Name).Returns("rob1");
                using (var editor = new VersionControlEditor())
                {
                    var handle = editor.Handle;
                    editor.ShowHistory(replica.Object, "/PROG/A.MOD", false);
                    // The strict replica is never asked for its history.
                    Assert.True(DataSourceManager.Ready);
                }
            }
            finally
            {
                RobView.API = previous;
            }
        }

        [Fact]
        public void SyncToolListsTheTempFilesOfAReplicaAndPublishesTheChecked()
        {
            var plant = new Mock<IPlantStructure>();
            plant.Setup(p => p.GetAllElements<IMachine>()).Returns(new List<IMachine>());
            Mock.Get(RobView.API).Setup(h => h.PlantStructure).Returns(plant.Object);
            string remote = Path.Combine(Path.GetTempPath(), "sync-" + Guid.NewGuid().ToString("N"));
            string root = remote + "-root";
            Directory.CreateDirectory(Path.Combine(remote, "PROG"));
            var machine = new Mock<IMachine>();
            machine.Setup(m => m.Name).Returns("Machine1");
            IReplica replica = RobViewReplicaFactory.CreateReplica(new LocalFileService(remote), machine.Object, "rob@" + Guid.NewGuid().ToString("N"),
                ReplicatorElement.Controller, root, new string[0]);
            try
            {
                // Work saved while the controller was offline waits in temporary storage.
                ITempStorageFile held = replica.TempStorage.CreateFile("/PROG/X.MOD");
                held.Write(new MemoryStream(Encoding.UTF8.GetBytes("X")));
                using (var updated = new ManualResetEvent(false))
                {
                    replica.CacheUpdateComplete += (s, e) => updated.Set();
                    replica.SetFileServiceState(FileServiceState.Online);
                    Assert.True(updated.WaitOne(30000));
                }

                using (var view = new ReplicaViewControl())
                {
                    var handle = view.Handle;
                    view.Databind(replica);
                    var grid = view.Controls.OfType<DataGridView>().Single();
                    Assert.Equal(new[] { "/PROG/X.MOD" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["colPath"].Value));

                    grid.Rows[0].Cells["colSync"].Value = true;
                    view.PublishSelected();
                    Assert.Equal("X", File.ReadAllText(Path.Combine(remote, "PROG", "X.MOD")));
                    Assert.False(replica.TempStorage.FileExists("/PROG/X.MOD"));
                }
            }
            finally
            {
                RobViewReplicaFactory.DeleteReplica(replica);
                Directory.Delete(remote, true);
            }
        }

        [Fact]
        public void SyncToolViewsKeepPublishOnWhenANotificationIsTickedBesideARowTickedToPublish()
        {
            var file = new Mock<ITempStorageFile>();
            file.Setup(f => f.ReplicaId).Returns("rob");
            var replica = new Mock<IReplica>();
            replica.Setup(r => r.TempStorage.GetFiles("", "*.*", SearchOption.AllDirectories)).Returns(new List<ITempStorageFile> { file.Object });
            replica.Setup(r => r.GetFileServiceState()).Returns(FileServiceState.Online);
            var machine = new Mock<IMachine>();
            machine.Setup(m => m.Controller.Replica).Returns(replica.Object);
            machine.Setup(m => m.IPS.Replica).Returns(replica.Object);
            machine.Setup(m => m.Servers).Returns(new List<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.IServer>());
            machine.Setup(m => m.GetReplica("rob")).Returns(replica.Object);
            Action<UserControl> tickSyncThenNotify = view =>
            {
                var grid = view.Controls.OfType<DataGridView>().Single();
                var publish = view.Controls.OfType<Panel>().Single().Controls.OfType<Button>().Single();
                grid.Rows[0].Cells["colSync"].Value = true;
                Assert.True(publish.Enabled);
                grid.Rows[0].Cells["colNotify"].Value = true;
                Assert.True(publish.Enabled);
            };
            using (var view = new MachineViewControl())
            {
                var handle = view.Handle;
                view.Databind(machine.Object);
                tickSyncThenNotify(view);
            }
            using (var view = new ReplicaViewControl())
            {
                var handle = view.Handle;
                view.Databind(replica.Object);
                tickSyncThenNotify(view);
            }
        }

        [Fact]
        public void SyncToolTreeMarksHeldFilesReadyOnlyWhileTheirReplicaIsOnline()
        {
            var machine = new Mock<IMachine>();
            machine.Setup(m => m.Name).Returns("Machine2");
            var plant = new Mock<IPlantStructure>();
            plant.Setup(p => p.GetAllElements<IMachine>()).Returns(new List<IMachine>());
            plant.Setup(p => p.GetElement<IMachine>("Machine2")).Returns(machine.Object);
            Mock.Get(RobView.API).Setup(h => h.PlantStructure).Returns(plant.Object);
            string remote = Path.Combine(Path.GetTempPath(), "synctree-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(remote);
            string name = "rob@" + Guid.NewGuid().ToString("N");
            IReplica replica = RobViewReplicaFactory.CreateReplica(new LocalFileService(remote), machine.Object, name,
                ReplicatorElement.Controller, remote + "-root", new string[0]);
            var controller = new Mock<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.IController>();
            controller.Setup(c => c.Replica).Returns(replica);
            machine.Setup(m => m.Controller).Returns(controller.Object);
            machine.Setup(m => m.GetReplica(name)).Returns(replica);
            try
            {
                replica.SetFileServiceState(FileServiceState.Offline);
                replica.TempStorage.CreateFile("/Y.MOD").Write(new MemoryStream(Encoding.UTF8.GetBytes("Y")));
                using (var tree = new PlantStructureTree())
                {
                    var handle = tree.Handle;
                    // The file node's picture: the plain 16 px document, or the 24 px "ready to
                    // publish" document.
                    Func<int> fileImageWidth = () =>
                    {
                        tree.Refresh();
                        // The old nodes go and the new come through the tree's message queue.
                        Application.DoEvents();
                        Pump(() => tree.Nodes.Count == 1 && tree.Nodes[0].Nodes.Count == 1 && tree.Nodes[0].Nodes[0].Nodes.Count == 1);
                        return ((DRAVEVIO.Robotics.Paint.RobView.GUILibrary.TreeView.ImageTreeNode)tree.Nodes[0].Nodes[0].Nodes[0]).Image.Width;
                    };
                    Assert.Equal(16, fileImageWidth());

                    using (var updated = new ManualResetEvent(false))
                    {
                        replica.CacheUpdateComplete += (s, e) => updated.Set();
                        replica.SetFileServiceState(FileServiceState.Online);
                        Assert.True(updated.WaitOne(30000));
                    }
                    Assert.Equal(24, fileImageWidth());
                }
            }
            finally
            {
                RobViewReplicaFactory.DeleteReplica(replica);
                Directory.Delete(remote, true);
            }
        }

        private static Mock<IDevice> Device(string name, ProblemCode problem, params IDeviceConnection[] children)
        {
            var device = new Mock<IDevice>();
            device.Setup(d => d.Name).Returns(name);
            device.Setup(d => d.Problem).Returns(problem);
            device.Setup(d => d.Children).Returns(children.ToList());
            device.Setup(d => d.ToString()).Returns(name);
            return device;
        }

        private static IDeviceConnection Connection(string name, IDevice device)
        {
            var connection = new Mock<IDeviceConnection>();
            connection.Setup(c => c.Name).Returns(name);
            connection.Setup(c => c.Device).Returns(device);
            return connection.Object;
        }

        [Fact]
        public void IpsExplorerDrawsTheDevicesOfTheIpsWithTheirProblemsAndLinks()
        {
            var valve = Device("Valve1", ProblemCode.Fatal);
            var sensor = Device("SafetySensor", ProblemCode.NoProblem);
            var pump = Device("Pump1", ProblemCode.NoProblem, Connection("Output", valve.Object), Connection("Input", sensor.Object));
            var ips = new Mock<IIPS>();
            ips.Setup(i => i.Devices).Returns(new List<IDevice> { pump.Object, valve.Object, sensor.Object });
            ips.Setup(i => i.FindDeviceByName("Pump1")).Returns(pump.Object);

            var toDot = new IpsToDot();
            MethodInfo makeDot = typeof(IpsToDot).GetMethod("make_dot", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(IIPS), typeof(string) }, null);
            string graph = (string)makeDot.Invoke(toDot, new object[] { ips.Object, "Pump1" });

            Assert.Contains("\"Pump1\"[label=\"Pump1\",shape=circle, color=green]", graph);
            Assert.Contains("\"Valve1\"[label=\"Valve1\",shape=Mcircle, color=red]", graph);
            Assert.Contains("\"Pump1\"->\"Valve1\"", graph);
            Assert.Contains("\"Pump1\"[style=\"setlinewidth(6),filled\"]", graph);

            // Without a known root every device of the IPS is drawn and none is highlighted.
            string all = (string)makeDot.Invoke(toDot, new object[] { ips.Object, "" });
            Assert.Contains("\"SafetySensor\"[label", all);
            Assert.DoesNotContain("setlinewidth", all);

            // The default filter leaves the safety devices out.
            toDot.ExcludeList.Add("Safety");
            graph = (string)makeDot.Invoke(toDot, new object[] { ips.Object, "Pump1" });
            Assert.DoesNotContain("SafetySensor", graph);
            Assert.Contains("\"Valve1\"", graph);
        }

        private static Mock<IJobData> Job(int id, int program, int material, string programAlias, string materialAlias)
        {
            var job = new Mock<IJobData>();
            job.Setup(j => j.ID).Returns(id);
            job.Setup(j => j.Material).Returns(material);
            job.Setup(j => j.Option).Returns(1);
            job.Setup(j => j.Quantity).Returns(2);
            var p = new Mock<IProgram>();
            p.Setup(x => x.Alias).Returns(programAlias);
            p.Setup(x => x.ToString()).Returns("P" + program);
            job.Setup(j => j.GetProgram()).Returns(program == 0 ? null : p.Object);
            var m = new Mock<IMaterial>();
            m.Setup(x => x.Alias).Returns(materialAlias);
            m.Setup(x => x.ToString()).Returns("M" + material);
            job.Setup(j => j.GetMaterial()).Returns(m.Object);
            return job;
        }

        [Fact]
        public void ProductionJobQueueListsTheQueueAndPutsEditedJobsWhereTheEditorSays()
        {
            var queue = new List<IJobData> { Job(7, 3, 5, "Door", "").Object, Job(8, 0, 6, "", "Red").Object };
            List<JobData> rows = JobData.FromQueue(queue);
            Assert.Equal(new[] { 1, 2 }, rows.Select(r => r.JobNumber));
            Assert.Equal(new[] { "Door", "No Program" }, rows.Select(r => r.Program));
            Assert.Equal(new[] { "M5", "Red" }, rows.Select(r => r.Material));
            Assert.Equal(7, rows[0].ID);

            var jobQueue = new Mock<IJobQueue>(MockBehavior.Strict);
            IJobData job = queue[0];
            jobQueue.Setup(q => q.Append(job)).Returns(true);
            jobQueue.Setup(q => q.Insert(job)).Returns(true);
            jobQueue.Setup(q => q.ModifyJob(job)).Returns(false);
            Assert.True(JobData.Save(jobQueue.Object, job, EditType.New));
            Assert.True(JobData.Save(jobQueue.Object, job, EditType.Insert));
            Assert.False(JobData.Save(jobQueue.Object, job, EditType.Edit));
            jobQueue.Verify(q => q.Append(job), Times.Once);
            jobQueue.Verify(q => q.Insert(job), Times.Once);
            Assert.Empty(JobData.FromQueue(null));
        }
    }
}
