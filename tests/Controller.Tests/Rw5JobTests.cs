using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DRAVEVIO.Robotics.Controllers.Discovery;
using DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using Moq;
using RobotController;
using RobotStudio.Services.RobApi;
using Xunit;

namespace Controller.Tests
{
    /// <summary>
    /// The RW5 controller plug-in ("IRC5") as the plug-in loader finds it by its attribute and
    /// the plant structure starts it, connected through the controller API to the stand-in
    /// controller that the application setting RobApiContext (App.config) installs.
    /// </summary>
    public sealed class Rw5Fixture : IDisposable
    {
        public readonly StandInController StandIn;
        public readonly RobotControllerBase Controller;

        public Rw5Fixture()
        {
            // An English user interface: the controller API reads the event log texts of its language.
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = new System.Globalization.CultureInfo("en-US");
            new NetworkScanner(); // installs the stand-in as the process's controller network
            StandIn = ((StandInRobApiContext)RobApiSetup.LocalContext).Controller;
            StandIn.AddSignal("doReady", "DO", 1);
            StandIn.AddSignal("doHomePos", "DO", 1);
            StandIn.DeclareRapidData("T_ROB1", "pntloop", "nProgramIndex", "3");
            StandIn.DeclareRapidData("pnttask", "global", "nRobotState", "3");
            StandIn.DeclareRapidData("pnttask", "global", "nProcessState", "5");
            Controller = CreateController("IRC5", "127.0.0.1", StandIn.SystemId);
            Controller.InitPlugin();
            Assert.True(SpinWait.SpinUntil(() => Controller.Connected, 30000), Controller.ConnectionStatus);
        }

        /// <summary>
        /// The controller type that carries [RobotControllerInfo(typeName)], created with the
        /// arguments the plant structure hands every controller.
        /// </summary>
        public static RobotControllerBase CreateController(string typeName, string node, string systemId)
        {
            Type type = typeof(IRC5Controller).Assembly.GetTypes().Single(t => t.GetCustomAttributes(typeof(RobotControllerInfo), true)
                .Cast<RobotControllerInfo>().Any(a => a.TypeName == typeName));
            string plantStructure = Path.Combine(Path.GetTempPath(), "Controller.Tests");
            return (RobotControllerBase)Activator.CreateInstance(type, "Robot1", node, systemId, "StandIn", plantStructure, "Robot1");
        }

        public void Dispose() => Controller.Dispose();
    }

    [CollectionDefinition("StandIn")]
    public class StandInCollection : ICollectionFixture<Rw5Fixture>
    {
    }

    [Collection("StandIn")]
    public class Rw5JobTests
    {
        private readonly Rw5Fixture _fixture;
        private readonly RobotControllerBase _controller;

        public Rw5JobTests(Rw5Fixture fixture)
        {
            _fixture = fixture;
            _controller = fixture.Controller;
        }

        private static void WaitFor(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, 10000));

        [Fact]
        public void ConnectsAndReportsStateAndMode()
        {
            Assert.Equal("6.15.0.0", _controller.Version);
            Assert.Equal(ControllerState.MotorsOff, _controller.State);
            Assert.Equal(ControllerMode.Auto, _controller.Mode);
            try
            {
                _fixture.StandIn.SetOperatingMode("manr");
                WaitFor(() => _controller.Mode == ControllerMode.Manual);
            }
            finally
            {
                _fixture.StandIn.SetOperatingMode("auto");
                WaitFor(() => _controller.Mode == ControllerMode.Auto);
            }
        }

        [Fact]
        public void IoSignalTagIsReadWrittenAndReportsChanges()
        {
            IDataServerGroup group = _controller.DataServer.AddServerGroup("Io");
            try
            {
                IDataServerTag ready = group.AddTag("IO.Digital.doReady");
                Assert.Equal(1f, ready.Value);
                Assert.Equal(TagType.Boolean, ready.Type);
                var changes = new BlockingCollection<object>();
                ready.OnDataChanged += tag => changes.Add(tag.Value);
                ready.Value = 0;
                Assert.True(changes.TryTake(out object changed, 10000));
                Assert.Equal(0f, changed);
            }
            finally
            {
                _controller.DataServer.RemoveServerGroup(group);
            }
        }

        [Fact]
        public void RapidVariableTagIsWrittenUnderMastershipThatIsReleasedAfterwards()
        {
            IDataServerGroup group = _controller.DataServer.AddServerGroup("Rapid");
            try
            {
                IDataServerTag index = group.AddTag("Rapid.T_ROB1.pntloop.nProgramIndex");
                Assert.Equal("3", index.Value.ToString());
                Assert.Equal(TagType.Double, index.Type);
                index.Value = 7;
                WaitFor(() => "7".Equals(index.Value?.ToString()));
                WaitFor(() => !_controller.Mastership.IsMaster);
            }
            finally
            {
                _controller.DataServer.RemoveServerGroup(group);
            }
        }

        [Fact]
        public void RapidTwoDimensionalArrayTagHoldsEachRowInItsNode()
        {
            _fixture.StandIn.DeclareRapidData("T_ROB1", "pntloop", "nGrid", "[[1,2],[3,4],[5,6]]", "num", 3, 2);
            IDataServerGroup group = _controller.DataServer.AddServerGroup("Array");
            try
            {
                var rows = (IList<IDataNode>)group.AddTag("Rapid.T_ROB1.pntloop.nGrid").Value;
                Assert.Equal(new[] { "[1,2]", "[3,4]", "[5,6]" }, rows.Select(row => row.ToString()));
            }
            finally
            {
                _controller.DataServer.RemoveServerGroup(group);
            }
        }

        [Fact]
        public void SystemStateTagFollowsTheControllerWhileItsGroupIsActive()
        {
            IDataServerGroup group = _controller.DataServer.AddServerGroup("System");
            try
            {
                IDataServerTag state = group.AddTag("System.Controller.State");
                Assert.Null(group.AddTag("System.Controller.Unknown"));
                group.Active = true;
                WaitFor(() => "MotorsOff".Equals(state.Value?.ToString()));
            }
            finally
            {
                _controller.DataServer.RemoveServerGroup(group);
            }
        }

        [Fact]
        public void EventLogMessagesReachTheApplication()
        {
            var messages = new BlockingCollection<IElogMessage>();
            ElogMessageEventHandler handler = (c, m) => messages.Add(m);
            _controller.EventLog.ElogMessage += handler;
            try
            {
                _fixture.StandIn.WriteEventLog(7, 1058, "Warning", "doReady");
                Assert.True(messages.TryTake(out IElogMessage message, 10000));
                Assert.Equal("71058", message.Number);
                Assert.Equal("Signal doReady not ready", message.Title);
                Assert.Equal(Severity.Warning, message.Severity);
                Assert.Equal(Category.IOCommunication, message.Category);
                Assert.Same(message, _controller.EventLog.LastElogMessage);
                _controller.EventLog.Acknowledge();
                Assert.Null(_controller.EventLog.LastElogMessage);
            }
            finally
            {
                _controller.EventLog.ElogMessage -= handler;
            }
        }

        [Fact]
        public void MastershipIsGrantedInAutoAndRejectedInManual()
        {
            Assert.Equal(MasterResult.Granted, _controller.Mastership.RequestMaster());
            Assert.True(_controller.Mastership.IsMaster);
            _controller.Mastership.ReleaseMaster();
            Assert.False(_controller.Mastership.IsMaster);
            try
            {
                _fixture.StandIn.SetOperatingMode("manr");
                WaitFor(() => _controller.Mode == ControllerMode.Manual);
                Assert.Equal(MasterResult.Rejected, _controller.Mastership.RequestMaster());
                Assert.False(_controller.Mastership.IsMaster);
            }
            finally
            {
                _fixture.StandIn.SetOperatingMode("auto");
                WaitFor(() => _controller.Mode == ControllerMode.Auto);
            }
        }

        [Fact]
        public void ProcessStatusReadsTheRobotsStatusSignals()
        {
            var machine = new Mock<IMachine>();
            machine.Setup(m => m.Controller).Returns(_controller);
            var paint = new Mock<IPaint>();
            IProcessStatus status = _controller.GetService<IProcessStatus>(machine.Object, paint.Object);
            Assert.Equal(Status.ExecutingIdle, status.RobotState);
            Assert.Equal(RapidState.Execute, status.ProcessState);
            Assert.True(status.HomePosition);
            Assert.False(status.MotorsOn);
            Assert.Equal(ControllerMode.Auto, status.OperationMode);
        }

        [Fact]
        public void ProcessStatusReportsTheIpsConnection()
        {
            var machine = new Mock<IMachine>();
            machine.Setup(m => m.Controller).Returns(_controller);
            var ips = new Mock<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS.IIPS>();
            machine.Setup(m => m.IPS).Returns(ips.Object);
            var paint = new Mock<IPaint>();
            IProcessStatus status = _controller.GetService<IProcessStatus>(machine.Object, paint.Object);
            var reported = new ConcurrentQueue<ProcessStatusEventArgs>();
            status.ConnectionModeChanged += (s, e) => reported.Enqueue(e);
            ips.Raise(i => i.ConnectionChanged += null, ips.Object, true);
            Assert.Contains(reported, e => e.PropertyChanged == "IPSConnected" && Equals(e.NewValue, true));
        }
    }
}
