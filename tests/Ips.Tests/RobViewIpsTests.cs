using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using Moq;
using Xunit;
using IPS = DRAVEVIO.Robotics.Paint.RobView.IPS.IPS;
using IPSScanner = DRAVEVIO.Robotics.Paint.RobView.IPS.IPSScanner;

namespace Ips.Tests
{
    /// <summary>
    /// The program's IPS element (082) as the machine uses it (new IPS(node), ParentMachine,
    /// Replica), against the ICI stand-in at 127.0.0.1.
    /// </summary>
    [Collection("robview-ips")]
    public class RobViewIpsTests
    {
        private readonly RobViewIpsFixture _f;
        private readonly IPS _ips;

        public RobViewIpsTests(RobViewIpsFixture f)
        {
            _f = f;
            _ips = f.Ips;
        }

        [Fact]
        public void ScannerFindsTheIpsOnItsNodeOnly()
        {
            IPSData found = new IPSScanner().Scan(IPAddress.Loopback).Single();
            Assert.Equal("127.0.0.1", found.HostMachine);
            Assert.NotNull(found.Version);
            Assert.Empty(new IPSScanner().Scan(IPAddress.Parse("127.0.0.2")));
        }

        [Fact]
        public void IpsConnectsAndListsItsDevices()
        {
            Assert.True(_ips.Connected && _ips.IsReady);
            Assert.StartsWith("The connection is ok @", _ips.ConnectionStatus);
            Assert.Equal(new Version(4, 60, 0, 12), _ips.Version);
            Assert.Equal(new[] { "Applicator1", "Brush1", "Pump1" }, _ips.Devices.Select(d => d.Name).OrderBy(n => n));
            Assert.Equal(ServerState.Connected, _ips.DataServer.DataAccessStatus);
            _f.Replica.Verify(r => r.SetFileServiceState(FileServiceState.Online));
            Assert.Single(_ips.Applicators);

            IDevice pump = _ips.FindDeviceByName("pump1"), brush = _ips.FindDeviceByName("Brush1");
            Assert.Equal(ProblemCode.NoProblem, pump.Problem);
            Assert.Same(brush, pump.Parent);
            IDeviceConnection paint = brush.FindChildConnection("paint");
            Assert.Same(pump, paint.Device);
            Assert.Same(pump.FindSignalByName("SetPoint"), paint.Signal);
        }

        [Fact]
        public void SignalsAndParametersAreReadAndWritten()
        {
            IDevice pump = _ips.FindDeviceByName("Pump1");
            ISignal setPoint = pump.FindSignalByName("setpoint");
            Assert.Equal("ccm/min", setPoint.Unit);
            setPoint.Value = 250.0;
            Assert.True(SpinWait.SpinUntil(() => 250.0.Equals(setPoint.Value), 5000));

            IParameter minVal = pump.FindParameterByName("MinVal");
            Assert.Equal(2000.0, minVal.Max);
            minVal.Value = 5.0;
            Assert.True(SpinWait.SpinUntil(() => 5.0.Equals(minVal.Value), 5000));
            setPoint.Value = 0.0;
        }

        [Fact]
        public void WritesTheIpsRefusesAreSwallowedAndTheValueStays()
        {
            IDevice pump = _ips.FindDeviceByName("Pump1");
            IParameter serial = pump.FindParameterByName("Serial"), minVal = pump.FindParameterByName("MinVal");
            object before = minVal.Value;
            serial.Value = 1.0;
            minVal.Value = 5000.0;
            Assert.Equal(4711.0, Convert.ToDouble(serial.Value));
            Assert.Equal(before, minVal.Value);
        }

        [Fact]
        public void SubscribedTagFollowsItsSignalAndWritesThroughToIt()
        {
            IDataServerGroup group = _ips.DataServer.AddServerGroup("values");
            try
            {
                IDataServerTag tag = group.AddTag("ObjectModel.Pump1.Signal.Value");
                var seen = new ConcurrentQueue<object>();
                tag.OnDataChanged += t => seen.Enqueue(t.Value);
                Assert.Equal(TagQuality.Good, tag.Quality);
                Assert.Equal("ccm/min", tag.Unit);

                _ips.FindDeviceByName("Pump1").FindSignalByName("Value").Value = 42.5;
                Assert.True(SpinWait.SpinUntil(() => seen.Contains(42.5), 5000), "the signal change reaches the tag");
                tag.Value = 12.5;
                Assert.True(SpinWait.SpinUntil(() => seen.Contains(12.5), 5000), "a tag write reaches the signal");

                IDataServerTag unknown = group.AddTag("ObjectModel.NoSuchDevice.Signal.Value");
                Assert.Equal(TagQuality.Disconnected, unknown.Quality);
                unknown.Value = 1.0;
                Assert.Null(unknown.Value);
            }
            finally
            {
                _ips.DataServer.RemoveServerGroup(group);
            }
        }

        [Fact]
        public void CommandTagSendsTheCommandAndTheGroupsResultTagShowsTheReply()
        {
            IDataServerGroup group = _ips.DataServer.AddServerGroup("commands");
            try
            {
                IDataServerTag command = group.AddTag("Command"), result = group.AddTag("CommandResult");
                Assert.Equal(new Version(4, 60, 0, 12), group.AddTag("Version").Value);
                command.Value = "ver appinfo";
                Assert.True(SpinWait.SpinUntil(() => "IPS v4.60 (ICI stand-in)".Equals(result.Value), 5000));
            }
            finally
            {
                _ips.DataServer.RemoveServerGroup(group);
            }
        }

        [Fact]
        public void CurveIsTheXYPairThatCurveNoSelects()
        {
            // Pump1 has two X curves, then two Y curves, and CurveNo 1.
            ICurve curve = _ips.FindDeviceByName("Pump1").Curve;
            ici.ips.Device pump = ici.IciClientNode.Instance.GetDevicesFromNode(ici.IciClientNode.Instance).Single(d => d.Name == "Pump1");
            Assert.Equal("Pump1", curve.Name);
            Assert.Equal(pump.Curves[1].Points, curve.CalPoints);
            Assert.Equal(pump.Curves[3].Points, curve.DynPoints);
            Assert.Equal(20f, curve.Step);
        }

        [Fact]
        public void BrushTablesAreReadSavedCreatedAndDeleted()
        {
            IBrushDevice device = _ips.BrushDevices.Single();
            IBrushChannel channel = device.Channels.Single();
            Assert.Equal("SetPoint", channel.Name);
            Assert.Equal(Convert.ToDouble(_ips.FindDeviceByName("Pump1").FindParameterByName("MaxVal").Value), channel.Max);

            IBrushTable table = device.GetBrushTable(1);
            Assert.Equal(new[] { 100.0, 200.0 }, table.Brushes[0].Values);
            Assert.Equal("first", table.Brushes[0].Description);
            table.Brushes[1].Values = new[] { 300.0, 450.5 };
            Assert.True(table.IsDirty);
            Assert.True(table.Save());
            Assert.Equal("100,200\t#first\n300,450.5\n", File.ReadAllText(_f.Full(RobViewIpsFixture.BrushPath + "/Table1.bt")).Replace("\r", ""));

            IBrushTable created = device.CreateBrushTable(3, 2);
            Assert.Same(created, device.GetBrushTable(2));
            Assert.Equal(3, created.Brushes.Count);
            Assert.True(device.DeleteBrushTable(created));
            Assert.False(File.Exists(_f.Full(RobViewIpsFixture.BrushPath + "/Table2.bt")));
            Assert.Null(device.GetBrushTable(2));
        }

        [Fact]
        public void ParameterFilesAreLoadedAndSaved()
        {
            IParameterFile file = _ips.ParameterFiles.Single();
            Assert.Equal("spray", file.Name);
            IParameter maxVal = file.Parameters[0], minVal = file.Parameters[1];
            Assert.Equal(new object[] { "Pump1", 1, "MaxVal", "1200" }, new object[] { maxVal.DeviceName, maxVal.MacID, maxVal.Name, maxVal.Value });
            Assert.Equal(-1, minVal.MacID);
            Assert.Equal(2000.0, maxVal.Max);

            minVal.Value = "20";
            Assert.True(file.Save());
            Assert.Equal(new[] { "node 1 ips Pump1 wp MaxVal 1200", "ips Pump1 wp MinVal 20" }, File.ReadAllLines(_f.Full("param/spray.par")));
        }

        [Fact]
        public void ParameterFileSavesEachLineWithItsOwnKeyword()
        {
            IParameterFile file = _ips.ParameterFiles.Single();
            string path = _f.Full("param/spray.par"), before = File.ReadAllText(path);
            try
            {
                File.WriteAllText(path, "node 1 ips Pump1 ws MaxVal 1200\nips Pump1 cff MinVal 10\n");
                // Twice, since the first change after a save of the file's own is not read.
                _f.RaiseChanged("param/spray.par");
                _f.RaiseChanged("param/spray.par");
                Assert.True(file.Save());
                Assert.Equal(new[] { "node 1 ips Pump1 ws MaxVal 1200", "ips Pump1 cff MinVal 10" }, File.ReadAllLines(path));
            }
            finally
            {
                File.WriteAllText(path, before);
                _f.RaiseChanged("param/spray.par");
                _f.RaiseChanged("param/spray.par");
            }
        }

        [Fact]
        public void ParameterFileReloadsOnAChangeFromOutsideOnly()
        {
            IParameterFile file = _ips.ParameterFiles.Single();
            int changes = 0;
            ParameterFileChangeDelegate onChange = (ips, f) => changes++;
            file.OnParameterFileChanged += onChange;
            try
            {
                file.Parameters[1].Value = "20";
                file.Save();
                File.WriteAllText(_f.Full("param/spray.par"), "node 1 ips Pump1 wp MaxVal 1200\nips Pump1 ws MinVal 30\n");
                _f.RaiseChanged("param/spray.par");
                Assert.Equal("20", file.Parameters[1].Value);
                _f.RaiseChanged("param/spray.par");
                Assert.Equal("30", file.Parameters[1].Value);
                Assert.Equal(2, changes);
            }
            finally
            {
                file.OnParameterFileChanged -= onChange;
            }
        }

        [Fact]
        public void UnreachableIpsIsOfflineAndAnswersFromItsReplicaAndCache()
        {
            // What the IPS at 127.0.0.1 cached is what it offers after a restart while unreachable.
            string cache = Path.Combine(_f.Root, "machine", "IPS_{0}", "Cache");
            Directory.CreateDirectory(string.Format(cache, "127.0.0.2"));
            File.Copy(Path.Combine(string.Format(cache, "127.0.0.1"), "Cache.xml"), Path.Combine(string.Format(cache, "127.0.0.2"), "Cache.xml"), true);

            IPS offline = _f.Create("127.0.0.2");
            try
            {
                Assert.False(offline.Connected || offline.IsReady);
                Assert.Null(offline.Version);
                Assert.Empty(offline.Devices);
                string reply;
                Assert.False(offline.SendCommand("ver appinfo", out reply));
                Assert.Equal(ServerState.Disconnected, offline.DataServer.DataAccessStatus);
                Assert.Equal("spray", offline.ParameterFiles.Single().Name);

                SearchResult result = SearchResult.Success;
                TagMetadata[] tags = null;
                offline.DataServer.BrowseTags(null, (s, t, r) => { tags = t.ToArray(); result = r; });
                Assert.Equal(SearchResult.NOT_CONNECTED, result);
                Assert.Contains(tags, t => t.TagName == "ObjectModel.Pump1.Param.MaxVal");
            }
            finally
            {
                offline.Dispose();
            }
        }
    }

    /// <summary>
    /// What the program hands the IPS element: a host (RobView.API), the machine (a plant
    /// structure folder) and a replica over a local folder.
    /// </summary>
    public class RobViewIpsFixture : IDisposable
    {
        public const string BrushPath = "eth0:127.0.0.1/Brush1";
        public readonly string Root = Path.Combine(Path.GetTempPath(), "ips082-" + Guid.NewGuid().ToString("N"));
        public readonly Mock<IReplica> Replica = new Mock<IReplica>();
        public readonly Mock<IMachine> Machine = new Mock<IMachine>();
        private readonly ConcurrentDictionary<string, Mock<IFile>> _files = new ConcurrentDictionary<string, Mock<IFile>>();
        private static Assembly _wpfTypes;
        public readonly IPS Ips;

        /// <summary>The host the program sets as RobView.API; the plant structure is left to the test.</summary>
        internal static Mock<IRobView> StartHost()
        {
            // IGUI names WPF's BitmapImage, which Mono lacks: an empty type lets a host GUI load.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                if (!e.Name.StartsWith("PresentationCore,")) return null;
                if (_wpfTypes == null)
                {
                    var ab = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(e.Name), AssemblyBuilderAccess.Run);
                    ab.DefineDynamicModule("PresentationCore").DefineType("System.Windows.Media.Imaging.BitmapImage", TypeAttributes.Public).CreateType();
                    _wpfTypes = ab;
                }
                return _wpfTypes;
            };
            var host = new Mock<IRobView>();
            host.Setup(h => h.GUI).Returns(new Mock<IGUI>().Object);
            host.Setup(h => h.Plugins).Returns(new Mock<IPlugins>().Object);
            RobView.API = host.Object;
            return host;
        }

        public RobViewIpsFixture()
        {
            StartHost();
            Directory.CreateDirectory(Full("param"));
            Directory.CreateDirectory(Full(BrushPath));
            File.WriteAllText(Full("param/spray.par"), "# spray\nnode 1 ips Pump1 wp MaxVal 1200\nips Pump1 wp MinVal 10\n");
            File.WriteAllText(Full(BrushPath + "/Table1.bt"), "100,200#first\n300;400\n");
            Machine.Setup(m => m.Name).Returns("Machine1");
            Machine.Setup(m => m.PlantStructurePath).Returns(Path.Combine(Root, "machine"));
            Replica.Setup(r => r.DirectoryExist(It.IsAny<string>())).Returns<string>(d => Directory.Exists(Full(d)));
            Replica.Setup(r => r.GetFiles(It.IsAny<string>(), It.IsAny<string>())).Returns<string, string>((d, p) =>
                Directory.GetFiles(Full(d), p).Select(f => FileAt(d + "/" + Path.GetFileName(f))).ToList());
            Replica.Setup(r => r.CreateFileObject(It.IsAny<string>())).Returns<string>(FileAt);
            Replica.Setup(r => r.DeleteFile(It.IsAny<IFile>())).Callback<IFile>(f => File.Delete(Full(f.Path)));

            using (var analysed = new ManualResetEvent(false))
            {
                Ips = Create("127.0.0.1");
                Ips.OnConfigAnalysed += i => { if (i.Connected) analysed.Set(); };
                analysed.WaitOne(30000);
            }
        }

        public IPS Create(string address)
        {
            var ips = new IPS(address);
            ips.ParentMachine = Machine.Object;
            ips.Replica = Replica.Object;
            return ips;
        }

        public string Full(string path)
        {
            return Path.Combine(Root, "replica", path.Replace('\\', '/'));
        }

        private IFile FileAt(string path)
        {
            return _files.GetOrAdd(Full(path), full =>
            {
                var file = new Mock<IFile>();
                file.Setup(f => f.Name).Returns(Path.GetFileName(full));
                file.Setup(f => f.Path).Returns(path);
                file.Setup(f => f.GetReadStream()).Returns(() => File.OpenRead(full));
                file.Setup(f => f.GetWriteStream()).Returns(() => File.Open(full, FileMode.OpenOrCreate));
                return file;
            }).Object;
        }

        public void RaiseChanged(string path)
        {
            Mock<IFile> file = _files[Full(path)];
            file.Raise(f => f.FileChanged += null, new FileChangedEventArgs(FileChangedType.Changed, file.Object));
        }

        public void Dispose()
        {
            Ips.Dispose();
            IciFixture.WaitUntilNodesDropped();
            RobView.API = null;
            Directory.Delete(Root, true);
        }
    }

    [CollectionDefinition("robview-ips")]
    public class RobViewIpsCollection : ICollectionFixture<RobViewIpsFixture>
    {
    }
}
