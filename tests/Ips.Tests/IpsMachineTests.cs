using System;
using System.IO;
using System.Linq;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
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
        private readonly IIPS _ips;

        public IpsMachineTests(IpsMachineFixture f)
        {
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
    }

    public class IpsMachineFixture : IDisposable
    {
        private readonly TestServer _ftp = TestServer.Ftp();
        private readonly TempDir _files = TestServer.SharedDir(), _plant = new TempDir();
        private readonly Machine _machine;
        public readonly IIPS Ips;

        public IpsMachineFixture()
        {
            var host = RobViewIpsFixture.StartHost();
            Directory.CreateDirectory(_files["param"]);
            File.WriteAllText(_files["param/spray.par"], "# spray\nnode 1 ips Pump1 wp MaxVal 1500\nips Pump1 ws MinVal 40\n");
            File.WriteAllText(_files["refused.par"], "ips Pump1 wp MinVal 40\nips Pump1 wp Serial 1\n");
            Environment.SetEnvironmentVariable("IPS_FTP", "ftp://" + TestServer.User + ":" + TestServer.Password + "@" + _ftp.Host + _files.Path);
            Environment.SetEnvironmentVariable("ICI_STUB_HOME", _files.Path);
            Directory.CreateDirectory(_plant["Cell1/M1"]);
            File.WriteAllText(_plant["Cell1/Element.xml"], "<Element Type=\"Cell\" Name=\"Cell1\" Id=\"c1\" />");
            File.WriteAllText(_plant["Cell1/M1/Element.xml"], "<Element Type=\"Machine\" Name=\"M1\" Id=\"m1\" />");
            var plant = new PlantStructureModel(_plant.Path);
            host.Setup(h => h.PlantStructure).Returns(plant);
            _machine = (Machine)plant.Cells.Single().Machines.Single();
            using (var analysed = new ManualResetEvent(false))
            {
                Ips = _machine.CreateIPS("127.0.0.1");
                Ips.OnConfigAnalysed += i => analysed.Set();
                analysed.WaitOne(60000);
            }
            // The replica lists the IPS's files a little after it goes online.
            SpinWait.SpinUntil(() => Ips.ParameterFiles != null, 30000);
        }

        public void Dispose()
        {
            _machine.DeleteIPS();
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
