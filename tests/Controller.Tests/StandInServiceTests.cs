using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.JobQueue;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using Moq;
using Obreria;
using Rw5StandIn;
using Xunit;

namespace Controller.Tests
{
    /// <summary>
    /// The RW5 controller plug-in's log-on, robot serial and paint commands against the stand-in
    /// controller and the stand-in paint-command server on 127.0.0.1:8888.
    /// </summary>
    [Collection("StandIn")]
    public class Rw5ServiceTests
    {
        private readonly Rw5Fixture _fixture;

        public Rw5ServiceTests(Rw5Fixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void LogonWithAWrongPasswordIsRefused()
        {
            RobotControllerBase controller = Rw5Fixture.CreateController("IRC5", "127.0.0.1", _fixture.StandIn.SystemId);
            try
            {
                controller.Login("Default User", "wrong");
                controller.InitPlugin();
                Assert.True(SpinWait.SpinUntil(() => (controller.ConnectionStatus ?? "").StartsWith("Failed to connect"), 30000), controller.ConnectionStatus);
                Assert.False(controller.Connected);
            }
            finally
            {
                controller.Dispose();
                // The refused log-on ended the log-on of the connection the fixture shares.
                var scanner = new DRAVEVIO.Robotics.Controllers.Discovery.NetworkScanner();
                scanner.Scan();
                DRAVEVIO.Robotics.Controllers.Controller.Connect(scanner.Controllers[0], DRAVEVIO.Robotics.Controllers.ConnectionType.Standalone)
                    .Logon(DRAVEVIO.Robotics.Controllers.UserInfo.DefaultUser);
            }
        }

        [Fact]
        public void ReportsTheRobotSerialNumber()
        {
            Assert.Equal("5400-12345", _fixture.Controller.GetProperty("RobotSerial"));
        }

        [Fact]
        public void ReadsTheControllersClock()
        {
            DateTime before = DateTime.Now.AddSeconds(-1);
            Assert.InRange(_fixture.Controller.DateTime, before, DateTime.Now);
        }

        /// <summary>
        /// Server groups of the RW5, RW6 and RWS data servers removed while their timer's refresh is
        /// under way, several times, and the program goes on: run as a program of its own (this
        /// assembly, "removegroups"), since an exception that nothing handles on a timer's thread
        /// ends a program, and the test host passes over it.
        /// </summary>
        [Fact]
        public void ServerGroupsRemovedWhileTheyRefreshLeaveTheProgramRunning()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(typeof(Rw5ServiceTests).Assembly.Location));
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" removegroups") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process program = Process.Start(start))
            {
                string output = program.StandardOutput.ReadToEnd();
                Assert.True(program.WaitForExit(60000));
                Assert.Contains("goes on", output);
            }
        }

        public static int Main(string[] args)
        {
            if (args.Length == 1 && args[0] == "removegroups")
            {
                using (var fixture = new Rw5Fixture())
                using (var rws = new Rw6StandIn.Rw6Controller("Default User", "robotics"))
                {
                    rws.Start();
                    // The RW5 machine's data server, an RW6 machine's, and an RWS one as the latter makes it.
                    var rw6 = Rw5Fixture.CreateController("RW6", rws.Host, fixture.StandIn.SystemId);
                    var servers = new[] { fixture.Controller.DataServer, rw6.DataServer,
                        new DRAVEVIO.Robotics.Paint.RobView.Controller.RW6.Rws.RwsServer(new DRAVEVIO.Robotics.RobApi2.RobApi2Connection(rws.Host, "Default User", "robotics"), "127.0.0.1") };
                    for (int i = 0; i < 9; i++)
                    {
                        IDataServer server = servers[i / 3];
                        IDataServerGroup group = server.AddServerGroup("removed" + i);
                        var refreshing = new ManualResetEventSlim();
                        var removed = new ManualResetEventSlim();
                        group.OnGroupUpdate += g => { refreshing.Set(); removed.Wait(10000); };
                        group.Active = true;
                        if (!refreshing.Wait(10000))
                            Environment.Exit(1);
                        server.RemoveServerGroup(group);
                        removed.Set();
                    }
                    // The removed groups' refreshes end meanwhile.
                    Thread.Sleep(1000);
                    Console.WriteLine("goes on");
                }
            }
            // The controller connection's threads would keep the process.
            Environment.Exit(0);
            return 0;
        }

        [Fact]
        public void PaintCommandIsFalseWhenNoPaintCommandServerAnswers()
        {
            IPaintCommands commands = _fixture.Controller.GetService<IPaintCommands>(new Mock<IMachine>().Object, new Mock<IPaint>().Object);
            Assert.False(commands.Execute(PaintCommandIds.MaterialLoad, 5));
        }

        /// <summary>The paint commands of the fixture's controller, with the host the plug-in logs its commands to.</summary>
        private IPaintCommands PaintCommands()
        {
            var host = new Mock<IRobView>();
            host.Setup(h => h.Plugins).Returns(new Mock<IPlugins>().Object);
            if (RobView.API == null)
                typeof(RobView).GetProperty("API").SetValue(null, host.Object);
            return _fixture.Controller.GetService<IPaintCommands>(new Mock<IMachine>().Object, new Mock<IPaint>().Object);
        }

        [Fact]
        public void PaintCommandReplyInTwoSegmentsIsReadWhole()
        {
            IPaintCommands commands = PaintCommands();
            using (var server = new PaintCommandServer { SegmentPause = 100 })
            {
                server.Start();
                Assert.Equal(PaintCommandResult.InvalidValue, commands.ExecutePCPCommand(PaintCommandIds.MaterialLoad, -1).Result);
            }
        }

        [Fact]
        public void VolumeAndBrushFactorReachThePaintCommandServerUnderACultureWithADecimalComma()
        {
            IPaintCommands commands = PaintCommands();
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            using (var server = new PaintCommandServer())
            {
                server.Start();
                try
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                    Assert.True(commands.SetAccumulatedVolume(3, 5, 12.5));
                    Assert.True(commands.SetBrushFactor(1, 5, 2, 0.75));
                    Assert.True(commands.GetAccumulatedVolume(3, 5, out double volume));
                    Assert.True(commands.GetBrushFactors(1, 5, out double[] factors));
                    Assert.Equal(12.5, volume);
                    Assert.Equal(0.75, factors[1]);
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                }
            }
        }

        [Fact]
        public void PaintCommandsAndJobQueueRunOnThePaintCommandServer()
        {
            foreach (var name in new[] { "qdata.nJobQueueSize", "global.nCurrProgIndex", "global.nCurrMtrlIndex", "mcglobal.nSelMtrlIndex", "global.nCurrJobOption" })
                _fixture.StandIn.DeclareRapidData("pnttask", name.Split('.')[0], name.Split('.')[1], "0");
            _fixture.StandIn.DeclareRapidData("pnttask", "qdata", "JobQueue", "[]", "jobdata");
            _fixture.StandIn.DeclareRapidData("pnttask", "global", "stCurrModule", "\"\"");
            // The host the plug-in logs its commands to.
            var host = new Mock<IRobView>();
            host.Setup(h => h.Plugins).Returns(new Mock<IPlugins>().Object);
            if (RobView.API == null)
                typeof(RobView).GetProperty("API").SetValue(null, host.Object);
            var machine = new Mock<IMachine>();
            var paint = new Mock<IPaint>();
            machine.Setup(m => m.Controller).Returns(_fixture.Controller);
            IPaintCommands commands = _fixture.Controller.GetService<IPaintCommands>(machine.Object, paint.Object);
            paint.Setup(p => p.PaintCommands).Returns(commands);
            using (var server = new PaintCommandServer())
            {
                server.Start();
                Assert.Equal(PaintCommandResult.Success, commands.ExecutePCPCommand(PaintCommandIds.MaterialLoad, 5).Result);
                Assert.Equal(5, server.Material);
                Assert.Equal(PaintCommandResult.InvalidValue, commands.ExecutePCPCommand(PaintCommandIds.MaterialLoad, -1).Result);
                Assert.True(commands.SetAccumulatedVolume(2, 5, 12.5));
                Assert.True(commands.GetAccumulatedVolume(2, 5, out double volume));
                Assert.Equal(12.5, volume);

                IJobQueue queue = _fixture.Controller.GetService<IJobQueue>(machine.Object, paint.Object);
                Assert.True(queue.Erase());
                Assert.True(queue.Append(queue.CreateJobData(12, 3, 0, 2)));
                IJobData first = queue.CreateJobData(7, 4, 0, 1);
                first.Position = 1;
                Assert.True(queue.Insert(first));
                Assert.Equal(7, queue.GetJob(1).Program);
                Assert.Equal(12, queue.GetJob(2).Program);
                Assert.Null(queue.GetJob(3));
                Assert.True(queue.Shift());
                Assert.Equal(12, queue.GetJob(1).Program);
            }
        }
    }

    /// <summary>
    /// The tracker (106) reads the records of the stand-in tracker device on its COM port.
    /// </summary>
    public class TrackerTests
    {
        [Fact]
        public void TrackerReportsTheRecordsItReceives()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdi");
            using (var w = new BinaryWriter(File.Create(file)))
            {
                w.Write(new byte[6]);
                w.Write((short)32);
                w.Write(1234);
                w.Write(0);
                foreach (float v in new[] { 1.5f, 2f, 3f, 10f, 20f, 30f })
                    w.Write(v);
            }
            Environment.SetEnvironmentVariable("PDI_TRACKER_FILE", file);
            try
            {
                using (var tracker = new Tracker())
                {
                    Assert.True(SpinWait.SpinUntil(() => !tracker.NoData, 10000));
                    Assert.True(tracker.Connected);
                    Assert.Equal(1234u, tracker.PositionTimestamp);
                    Assert.Equal(new[] { 15.0, 20, 30, 10, 20, 30 }, tracker.PositionData);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("PDI_TRACKER_FILE", null);
                File.Delete(file);
            }
        }
    }
}
