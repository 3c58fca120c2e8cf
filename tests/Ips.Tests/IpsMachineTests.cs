using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor;
using DRAVEVIO.Robotics.Paint.RobView.Replica;
using FileSystem.Tests;
using Moq;
using Xunit;
using IPS = DRAVEVIO.Robotics.Paint.RobView.IPS.IPS;
using PlantStructureModel = DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.PlantStructure;

namespace Ips.Tests
{
    /// <summary>
    /// An IPS made by its machine (031 Machine.CreateIPS) whose files the machine's replica (096)
    /// reads over FTP from vsftpd on 127.0.0.1 (the IPS_FTP setting); the ICI stand-in runs its
    /// parameter files from the same folder (ICI_STUB_HOME).
    /// </summary>
    [Collection("ips-machine")]
    public class IpsMachineTests
    {
        private readonly IpsMachineFixture _f;
        private readonly IIPS _ips;

        public IpsMachineTests(IpsMachineFixture f)
        {
            _f = f;
            _ips = f.Ips;
        }

        [Fact]
        public void ParameterFilesAreListedThroughTheMachinesReplicaOfTheIps()
        {
            IParameterFile file = _ips.ParameterFiles.Single();
            Assert.Equal("spray", file.Name);
            Assert.Equal(new object[] { "1500", "40" }, file.Parameters.Select(p => p.Value));
        }

        [Fact]
        public void ActivatedParameterFileSetsItsValuesOnTheDevice()
        {
            IDevice pump = _ips.FindDeviceByName("Pump1");
            IParameter maxVal = pump.FindParameterByName("MaxVal"), minVal = pump.FindParameterByName("MinVal");
            try
            {
                Assert.True(_ips.ParameterFiles.Single().Activate());
                Assert.True(SpinWait.SpinUntil(() => 1500.0.Equals(maxVal.Value) && 40.0.Equals(minVal.Value), 5000));

                string reply;
                Assert.True(_ips.SendCommand("call param/spray.par", out reply));
                Assert.Equal("Pump1 MaxVal 1500\nPump1 MinVal 40\n", reply);
                Assert.False(_ips.SendCommand("call refused.par", out reply));
                Assert.Equal("Pump1 MinVal 40\nrefused.par line 2 refused", reply);
                Assert.False(_ips.SendCommand("call param/none.par", out reply));
            }
            finally
            {
                // The ICI stand-in's device tree is shared with the other IPS tests.
                maxVal.Value = 1000.0;
                minVal.Value = 0.0;
            }
        }

        /// <summary>
        /// A parameter file changed on the IPS reaches the machine's replica (a git cache, as shipped) and is
        /// read again: with a line removed, it lists only the lines left, and Save writes only those.
        /// </summary>
        [Fact]
        public void ParameterFileChangedOnTheIpsReachesTheReplicaAndIsReadAgain()
        {
            IParameterFile file = _ips.ParameterFiles.Single();
            var changes = new ConcurrentQueue<string>();
            EventHandler<FileChangedEventArgs> onChanged = (s, e) => changes.Enqueue(e.FileChangeType + " " + e.FileServiceInfo.Name);
            _ips.Replica.FileChanged += onChanged;
            try
            {
                _f.Write("param/spray.par", "# spray\nnode 1 ips Pump1 wp MaxVal 900\n");
                Assert.Contains("Changed spray.par", changes);
                Assert.Equal(new object[] { "900" }, file.Parameters.Select(p => p.Value));
                Assert.True(file.Save());
                Assert.Equal("node 1 ips Pump1 wp MaxVal 900\n", _f.Read("param/spray.par"));
            }
            finally
            {
                _ips.Replica.FileChanged -= onChanged;
                _f.Write("param/spray.par", IpsMachineFixture.Spray);
            }
        }

        /// <summary>
        /// A parameter file read again after its first line was removed on the IPS lists the line left under its
        /// own name; one with a malformed line lists each valid line once, and after its last valid line was
        /// removed only the rest. Save writes only what is listed.
        /// </summary>
        [Fact]
        public void ParameterFileReadAgainListsOnlyTheLinesItHoldsUnderTheirOwnNames()
        {
            IParameterFile file = _ips.ParameterFiles.Single();
            Func<string> listed = () => string.Join(",", file.Parameters.Select(p => p.MacID + " " + p.DeviceName + "." + p.Name + "=" + p.Value));
            try
            {
                _f.Write("param/spray.par", "# spray\nips Pump1 ws MinVal 40\n");
                Assert.Equal("-1 Pump1.MinVal=40", listed());
                Assert.True(file.Save());
                Assert.Equal("ips Pump1 ws MinVal 40\n", _f.Read("param/spray.par"));
                for (int n = 0; n < 2; n++)
                {
                    _f.Write("param/spray.par", "ips Pump1\nips Pump1 wp MinVal 20\nnode 1 ips Pump1 wp MaxVal 900\n");
                    Assert.Equal("-1 Pump1.MinVal=20,1 Pump1.MaxVal=900", listed());
                }
                _f.Write("param/spray.par", "ips Pump1\nips Pump1 wp MinVal 20\n");
                Assert.Equal("-1 Pump1.MinVal=20", listed());
                Assert.True(file.Save());
                Assert.Equal("ips Pump1 wp MinVal 20\n", _f.Read("param/spray.par"));
            }
            finally
            {
                _f.Write("param/spray.par", IpsMachineFixture.Spray);
            }
        }

        /// <summary>
        /// A parameter file saved through the machine's replica, whose folder the machine builds with
        /// backslashes, is saved without a failure and listed in the GIT version log.
        /// </summary>
        [Fact]
        public void ParameterFileSavedThroughTheReplicaIsListedInTheGitVersionLog()
        {
            IVersionLogHistory log = VersionLogFactory.Current.GetVersionLogHistory(CacheFactory.Current.GetCacheFileService(_ips.Replica.Name));
            Func<int> logged = () => log.GetCommitChanges().Count(c => c.Files.ContainsKey("param/spray.par"));
            int before = logged(), failed = 0;
            EventHandler<OperationFailedEventArgs> onFailed = (s, e) => failed++;
            ((RobViewReplica)_ips.Replica).OperationFailed += onFailed;
            try
            {
                Assert.True(_ips.ParameterFiles.Single().Save());
                Assert.Equal(0, failed);
                Assert.Equal(before + 1, logged());
            }
            finally
            {
                ((RobViewReplica)_ips.Replica).OperationFailed -= onFailed;
                _f.Write("param/spray.par", IpsMachineFixture.Spray);
            }
        }

        /// <summary>
        /// The IPS's brush device and 085's Brush editor, created as the loader inits it, list the
        /// brush table the replica fetched on the first connection, and one written on the IPS
        /// while the editor is open.
        /// </summary>
        [Fact]
        public void BrushDeviceAndBrushEditorListTheIpsBrushTables()
        {
            IBrushDevice device = _ips.BrushDevices.Single();
            Assert.True(SpinWait.SpinUntil(() => device.GetBrushTable(1) != null, 30000));
            var host = RobViewIpsFixture.StartHost();
            host.Setup(h => h.PlantStructure).Returns(_f.Plant);
            host.Setup(h => h.UAS).Returns(new Mock<IUAS>().Object);
            var editor = new BrushEditor { Plugin = new Mock<IPlugin>().Object };
            typeof(PluginBase).GetMethod("InitPlugin", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, null);
            // As the host does, the editor goes on its page only once it has initialised and what it queued
            // has run: on Mono the page remakes its window, and initialising still under way meets it without one.
            Until(() => !editor.IsInitializing);
            Application.DoEvents();
            var form = new Form { Controls = { editor } };
            form.Show();
            editor.Show();
            var tables = (ComboBox)editor.Controls.Find("cbBrushTable", true)[0];
            Func<string> listed = () => string.Join(",", tables.Items.Cast<IBrushTable>().Select(t => t.Name).OrderBy(n => n));
            try
            {
                _f.Plant.Selector.GetMachineSelector().SetSelected(_f.Machine);
                Until(() => listed() == "Table1");
                _f.Write(RobViewIpsFixture.BrushPath + "/Table2.bt", "10,20\n");
                Until(() => listed() == "Table1,Table2");
            }
            finally
            {
                form.Dispose();
            }
        }

        private static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }
    }

    public class IpsMachineFixture : IDisposable
    {
        private readonly TestServer _ftp = TestServer.Ftp();
        internal const string Spray = "# spray\nnode 1 ips Pump1 wp MaxVal 1500\nips Pump1 ws MinVal 40\n";
        private readonly TempDir _files = TestServer.SharedDir(), _plant = new TempDir();
        internal readonly PlantStructureModel Plant;
        internal readonly Machine Machine;
        public readonly IIPS Ips;
        private int _writes;

        public IpsMachineFixture()
        {
            var host = RobViewIpsFixture.StartHost();
            Directory.CreateDirectory(_files["param"]);
            TestServer.Share(_files["param"]);
            Directory.CreateDirectory(_files[RobViewIpsFixture.BrushPath]);
            File.WriteAllText(_files["param/spray.par"], Spray);
            File.WriteAllText(_files["refused.par"], "ips Pump1 wp MinVal 40\nips Pump1 wp Serial 1\n");
            File.WriteAllText(_files[RobViewIpsFixture.BrushPath + "/Table1.bt"], "100,200\n");
            Environment.SetEnvironmentVariable("IPS_FTP", "ftp://" + TestServer.User + ":" + TestServer.Password + "@" + _ftp.Host + _files.Path);
            Environment.SetEnvironmentVariable("ICI_STUB_HOME", _files.Path);
            Directory.CreateDirectory(_plant["Cell1/M1"]);
            File.WriteAllText(_plant["Cell1/Element.xml"], "<Element Type=\"Cell\" Name=\"Cell1\" Id=\"c1\" />");
            File.WriteAllText(_plant["Cell1/M1/Element.xml"], "<Element Type=\"Machine\" Name=\"M1\" Id=\"m1\" />");
            Plant = new PlantStructureModel(_plant.Path);
            host.Setup(h => h.PlantStructure).Returns(Plant);
            Machine = (Machine)Plant.Cells.Single().Machines.Single();
            // The program's VersionLogType=GIT: the replica's cache takes its version log when it is made.
            VersionLogFactory.Current.Configure(new VersionLogSettings { Type = "GIT" });
            using (var analysed = new ManualResetEvent(false))
            {
                Ips = Machine.CreateIPS("127.0.0.1");
                Ips.OnConfigAnalysed += i => analysed.Set();
                analysed.WaitOne(60000);
            }
            VersionLogFactory.Current.Configure(new VersionLogSettings());
            // The replica lists the IPS's files a little after it goes online.
            SpinWait.SpinUntil(() => Ips.ParameterFiles != null, 30000);
        }

        /// <summary>Reads a file on the IPS's FTP server.</summary>
        internal string Read(string path)
        {
            return File.ReadAllText(_files[path]);
        }

        /// <summary>Writes a file on the IPS's FTP server, newer than before, and runs a pass of the machine's replica.</summary>
        internal void Write(string path, string text)
        {
            File.WriteAllText(_files[path], text);
            File.SetLastWriteTime(_files[path], DateTime.Now.AddMinutes(++_writes));
            CacheFactory.Current.GetCacheFileService(Ips.Replica.Name).UpdateCache();
        }

        public void Dispose()
        {
            Machine.DeleteIPS();
            IciFixture.WaitUntilNodesDropped();
            Environment.SetEnvironmentVariable("IPS_FTP", null);
            _ftp.Dispose();
            _files.Dispose();
            _plant.Dispose();
        }
    }

    [CollectionDefinition("ips-machine")]
    public class IpsMachineCollection : ICollectionFixture<IpsMachineFixture>
    {
    }

    [Collection("robview-ips")]
    public class OfflineIpsTests
    {
        private readonly RobViewIpsFixture _f;

        public OfflineIpsTests(RobViewIpsFixture f)
        {
            _f = f;
        }

        [Fact]
        public void OfflineIpsListsTheBrushDevicesOfItsCache()
        {
            string cache = Path.Combine(_f.Root, "machine", "IPS_{0}", "Cache");
            Directory.CreateDirectory(string.Format(cache, "127.0.0.3"));
            File.Copy(Path.Combine(string.Format(cache, "127.0.0.1"), "Cache.xml"), Path.Combine(string.Format(cache, "127.0.0.3"), "Cache.xml"), true);
            IPS offline = _f.Create("127.0.0.3");
            try
            {
                IBrushDevice brush = offline.BrushDevices.Single();
                Assert.False(offline.Connected);
                Assert.Equal("Brush1", brush.Name);
                Assert.Equal("SetPoint", brush.Channels.Single().Name);
            }
            finally
            {
                offline.Dispose();
            }
        }
    }

    /// <summary>
    /// The IPS element for an IPS below 4.50 with no ICI node at its address (the ICI stand-in
    /// answers at another address meanwhile) goes through the collection's console stand-in
    /// (ConsoleFixture, IPS_CONSOLE_PORT).
    /// </summary>
    [Collection("ips")]
    public class ConsoleRouteTests
    {
        [Fact]
        public void ScreenWritesASignalThroughItsTagOnTheConsoleRoute()
        {
            RobViewIpsFixture.StartHost();
            var machine = new Mock<IMachine>();
            using (var dir = new TempDir())
            {
                machine.Setup(m => m.PlantStructurePath).Returns(dir.Path);
                Environment.SetEnvironmentVariable("ICI_STUB_ADDRESS", "127.0.0.9");
                var ips = new IPS("127.0.0.1") { ParentMachine = machine.Object, Replica = new Mock<IReplica>().Object };
                try
                {
                    using (var analysed = new ManualResetEvent(false))
                    {
                        ips.OnConfigAnalysed += i => analysed.Set();
                        Assert.True(analysed.WaitOne(30000) && ips.Connected);
                    }
                    Assert.Equal(new Version(4, 40, 0, 12), ips.Version);
                    ips.DataServer.AddServerGroup("screen").AddTag("ObjectModel.Pump1.Signal.SetPoint").Value = 125.0;
                    ISignal setPoint = ips.FindDeviceByName("Pump1").FindSignalByName("SetPoint");
                    Assert.True(SpinWait.SpinUntil(() => 125f.Equals(setPoint.Value), 5000));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("ICI_STUB_ADDRESS", null);
                    ips.Dispose();
                }
            }
        }
    }
}
