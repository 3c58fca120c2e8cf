using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.JobQueue;
using Moq;
using Rw6StandIn;
using Xunit;

namespace Controller.Tests
{
    /// <summary>
    /// The RW6 controller plug-in ("RW6") as the plug-in loader finds it, with its paint services
    /// over RWS against the RW6 controller stand-in on 127.0.0.1.
    /// </summary>
    [Collection("StandIn")]
    public class Rw6JobTests : IDisposable
    {
        private readonly Rw6Controller _rws = new Rw6Controller("Default User", "robotics");
        private readonly RobotControllerBase _controller;
        private readonly Mock<IMachine> _machine = new Mock<IMachine>();
        private readonly Mock<IPaint> _paint = new Mock<IPaint>();

        public Rw6JobTests()
        {
            _rws.AddCavity(1, 0);
            _rws.Start();
            _controller = Rw5Fixture.CreateController("RW6", _rws.Host, Guid.NewGuid().ToString());
            _machine.Setup(m => m.Controller).Returns(_controller);
            _paint.Setup(p => p.PaintCommands).Returns(() => _controller.GetService<IPaintCommands>(_machine.Object, _paint.Object));
        }

        public void Dispose()
        {
            _controller.Dispose();
            _controller.DataServer.Dispose();
            _rws.Dispose();
        }

        [Fact]
        public void JobQueueAppendsListsAndErasesJobs()
        {
            IJobQueue queue = _controller.GetService<IJobQueue>(_machine.Object, _paint.Object);
            Assert.True(queue.Append(queue.CreateJobData(12, 3, 0, 2)));
            IJobData job = queue.Queue.Single();
            Assert.Equal(12, job.Program);
            Assert.Equal(3, job.Material);
            Assert.Equal(2, job.Quantity);
            Assert.True(queue.Delete(job));
            Assert.False(queue.Delete(job));
        }

        [Fact]
        public void PaintCommandsAnswerWithTheControllersResult()
        {
            IPaintCommands commands = _controller.GetService<IPaintCommands>(_machine.Object, _paint.Object);
            IPcpResponse response = commands.ExecutePCPCommand(PaintCommandIds.MaterialLoad, 5, 0, 1);
            Assert.Equal(PaintCommandResult.Success, response.Result);
            Assert.Equal(PaintCommandResult.UnknownCommand, commands.ExecutePCPCommand(PaintCommandIds.JobQueuePeek, 0).Result);
            Assert.True(commands.LoadMaterial(6));
        }

        [Fact]
        public void MaterialChangeShowsTheLoadedMaterialWhenItReportsACavityChange()
        {
            IMaterialChange change = _controller.GetService<IMaterialChange>(_machine.Object, _paint.Object);
            Assert.Equal(0, change.Cavities.Single().MtrlIndex);
            var seen = new BlockingCollection<int>();
            change.CavityChanged += sender => seen.Add(sender.Cavities.Single().MtrlIndex);
            // The controller's cavity subscription comes up in the background; load until it reports.
            for (int i = 0; i < 20 && !seen.TryTake(out _, 500); i++)
            {
                _paint.Object.PaintCommands.ExecutePCPCommand(PaintCommandIds.MaterialLoad, 7, 0, 1);
            }
            foreach (int material in new[] { 3, 7, 3, 7, 3, 7 })
            {
                Assert.Equal(PaintCommandResult.Success, _paint.Object.PaintCommands.ExecutePCPCommand(PaintCommandIds.MaterialLoad, material, 0, 1).Result);
                Assert.True(seen.TryTake(out int index, 2000));
                Assert.Equal(material, index);
            }
        }

        [Fact]
        public void MaterialChangeAsksAFailedControllerAgainOnlyAfterElevenCalls()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            RobotControllerBase later = Rw5Fixture.CreateController("RW6", "127.0.0.1:" + port, Guid.NewGuid().ToString());
            var rws = new Rw6Controller("Default User", "robotics");
            try
            {
                IMaterialChange change = later.GetService<IMaterialChange>(_machine.Object, _paint.Object);
                Assert.Equal(0, change.NoOfCavities);
                rws.AddCavity(1, 0);
                rws.Start(port);
                for (int i = 0; i < 11; i++)
                {
                    Assert.Equal(0, change.NoOfCavities);
                }
                Assert.Equal(1, change.NoOfCavities);
            }
            finally
            {
                later.Dispose();
                rws.Dispose();
            }
        }

        [Fact]
        public void MaterialChangeCountsNoCavitiesWhileTheControllerCannotBeReached()
        {
            RobotControllerBase offline = Rw5Fixture.CreateController("RW6", "127.0.0.1:1", Guid.NewGuid().ToString());
            try
            {
                Assert.Equal(0, offline.GetService<IMaterialChange>(_machine.Object, _paint.Object).NoOfCavities);
            }
            finally
            {
                offline.Dispose();
            }
        }
    }
}
