using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Discovery;
using DRAVEVIO.Robotics.Controllers.Hosting;
using RobotController;
using RobotStudio.Services.RobApi;
using Xunit;

namespace ControllerApi.Tests
{
    /// <summary>
    /// The rules and error paths the controller API's jobs rest on, against the stand-in
    /// controller (see ControllerApiJobTests).
    /// </summary>
    [Collection("StandIn")]
    public class ControllerApiRuleTests : IDisposable
    {
        private readonly NetworkScanner _scanner = new NetworkScanner();
        private readonly StandInController _standIn;
        private Controller _controller;

        public ControllerApiRuleTests()
        {
            _standIn = ((StandInRobApiContext)RobApiSetup.LocalContext).Controller;
            _scanner.Scan();
            _controller = Controller.Connect(_scanner.Controllers.Single(), ConnectionType.Standalone);
        }

        public void Dispose()
        {
            _standIn.SetNetworkUp(true);
            _controller.Dispose();
        }

        [Fact]
        public void ControllersOfOneSystemShareOneConnectionAndOnlyAHostSharesItsOwn()
        {
            int connections = _standIn.ConnectionCount;

            using (Controller second = Controller.Connect(_scanner.Controllers.Single(), ConnectionType.Standalone))
            {
                Assert.Equal(connections, _standIn.ConnectionCount);
                Assert.Equal(_controller.Name, second.Name);
                Assert.Throws<NotSupportedException>(() => Controller.Connect(_scanner.Controllers.Single(), ConnectionType.RobotStudio));
            }
            Assert.True(_controller.Connected);
        }

        [Fact]
        public void ArgumentsAreCheckedBeforeTheControllerIsAsked()
        {
            Assert.Throws<ArgumentNullException>(() => Controller.Connect(null, ConnectionType.Standalone));
            Assert.Throws<ArgumentNullException>(() => _controller.Logon(null));
            Assert.Throws<ArgumentException>(() => _controller.Backup(string.Empty));
            Assert.Throws<ArgumentNullException>(() => Mastership.Ensure(null));
        }

        [Fact]
        public void ControllerErrorCodesBecomeTheirExceptions()
        {
            var held = new RobApiException(RobHResult.SYS_CTRL_E_RESOURCE_HELD);

            Assert.IsType<ResourceHeldException>(ExceptionManager.Create(held));
            Assert.IsType<ResourceHeldException>(ExceptionManager.Create(new AggregateException(held)));
            Assert.IsType<MasterRejectException>(ExceptionManager.Create(unchecked((int)RobHResult.SYS_CTRL_E_MASTER_REJECT)));
            Assert.IsType<GenericControllerException>(ExceptionManager.Create(unchecked((int)RobHResult.ROB_E_NOTCONNECTED)));
            Assert.IsType<ArgumentException>(ExceptionManager.Create(0));
            Assert.IsType<Exception>(ExceptionManager.Create(unchecked((int)0x80004005)));
        }

        [Fact]
        public void MastershipHeldByAnotherClientOrAlreadyHeldIsRefused()
        {
            RobControllerConnection other = RobControllerConnection.Connect(_standIn.SystemId).Result;
            try
            {
                other.Login(RobCredentials.Default).Wait();
                other.Mastership.Request(RobMastershipResource.RAPID).Wait();

                Assert.ThrowsAny<GeneralException>(() => Mastership.Request(_controller.Rapid));
                Assert.False(_controller.Rapid.IsMaster);
            }
            finally
            {
                other.LogoffUser().Wait();
                other.DisposeAsync().Wait();
            }

            Mastership mastership = Mastership.Request(_controller.Rapid);
            Assert.Throws<InvalidOperationException>(() => Mastership.Request(_controller.Rapid));
            mastership.Dispose();
            Assert.Throws<ObjectDisposedException>(() => mastership.Dispose());
        }

        [Fact]
        public void AllLogsAreClearedAfterOnlyTheCategoryIdsWereRead()
        {
            Assert.NotEmpty(_controller.EventLog.GetCategoryIds());

            _controller.EventLog.ClearAll();
        }

        [Fact]
        public void ADirectoryIsFetchedAgainOverItsEarlierCopy()
        {
            string remote = Path.Combine(_standIn.Folder, "HOME", "Fetched");
            string local = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(remote);
            File.WriteAllText(Path.Combine(remote, "Paint.mod"), "MODULE Paint\nENDMODULE\n");
            try
            {
                _controller.FileSystem.GetDirectory("Fetched", local, true);
                _controller.FileSystem.GetDirectory("Fetched", local, true);

                Assert.Equal(File.ReadAllText(Path.Combine(remote, "Paint.mod")), File.ReadAllText(Path.Combine(local, "Paint.mod")));
            }
            finally
            {
                Directory.Delete(remote, true);
                if (Directory.Exists(local))
                    Directory.Delete(local, true);
            }
        }

        [Fact]
        public void ALostConnectionIsToldAndTheControllerServesAgainWhenItReturns()
        {
            var changes = new System.Collections.Concurrent.BlockingCollection<bool>();
            _controller.ConnectionChanged += (s, e) => changes.Add(e.Connected);

            _standIn.SetNetworkUp(false);
            Assert.True(changes.TryTake(out bool down, 10000));
            Assert.False(down);
            Assert.False(_controller.Connected);

            _standIn.SetNetworkUp(true);
            Assert.True(changes.TryTake(out bool up, 10000));
            Assert.True(up);
            Assert.True(_controller.Connected);
            Assert.Equal(ControllerOperatingMode.Auto, _controller.OperatingMode);
        }

        [Fact]
        public void ANestedControllerContextGivesTheThreadBackToTheOuterOneWhenItEnds()
        {
            Type context = typeof(Controller).Assembly.GetType("DRAVEVIO.Robotics.Controllers.ControllerContext", true);
            object controller = typeof(Controller).GetProperty("InternalController", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_controller);

            using ((IDisposable)Activator.CreateInstance(context, controller))
            {
                ((IDisposable)Activator.CreateInstance(context, controller)).Dispose();

                Assert.Same(controller, context.GetProperty("InternalController").GetValue(context.GetProperty("Current").GetValue(null)));
            }
        }

        [Fact]
        public void AContextThatEndsLeavesNoneOfItsUserOnTheThread()
        {
            _controller.Logon(new UserInfo("Default User", "robotics"));
            Type context = typeof(Controller).Assembly.GetType("DRAVEVIO.Robotics.Controllers.ControllerContext", true);
            object controller = typeof(Controller).GetProperty("InternalController", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_controller);
            Func<object> userId = () => context.GetProperty("UserId").GetValue(context.GetProperty("Current").GetValue(null));
            object before = null, inside = null, after = null;

            var thread = new Thread(() =>
            {
                before = userId();
                using ((IDisposable)Activator.CreateInstance(context, controller))
                    inside = userId();
                after = userId();
            });
            thread.Start();
            thread.Join();

            Assert.NotEqual(before, inside);
            Assert.Equal(before, after);
        }

        [Fact]
        public void TheOldMechanicalUnitListGivesTheModeAsTypeAndNoDriveModule()
        {
            object factory = Activator.CreateInstance(typeof(Controller).Assembly.GetType("Adapters.MechUnitFactory", true));
            factory.GetType().GetMethod("AddMechUnitFactory").Invoke(factory, new object[] { new RobMechUnitNameAndMode { Name = "ROB_1", Mode = RobMechUnitMode.Activated } });

            Adapters.MechUnitInfo4 unit = ((List<Adapters.MechUnitInfo4>)factory.GetType().GetMethod("ToList").Invoke(factory, null)).Single();
            Assert.Equal((int)RobMechUnitMode.Activated, unit.Type);
            Assert.Equal(-1, unit.DriveModule);
        }

        [Fact]
        public void AHostAskedToStartAnOperationSeesWhatItIsFor()
        {
            var request = new StartWatcher(op => ((MastershipRequestOperation)op).Resources);
            var release = new StartWatcher(op => ((MastershipReleaseOperation)op).Resources);
            var logon = new StartWatcher(op => ((LogonOperation)op).User);
            var user = new UserInfo("Default User");

            new MastershipRequestOperation(MastershipResources.Rapid, Guid.NewGuid(), request).Dispose();
            new MastershipReleaseOperation(MastershipResources.Motion, Guid.NewGuid(), release).Dispose();
            new LogonOperation(user, Guid.NewGuid(), logon).Dispose();

            Assert.Equal((object)MastershipResources.Rapid, request.Seen);
            Assert.Equal((object)MastershipResources.Motion, release.Seen);
            Assert.Same(user, logon.Seen);
        }

        private class StartWatcher : INotify
        {
            private readonly Func<NotifyOperation, object> _read;

            public StartWatcher(Func<NotifyOperation, object> read)
            {
                _read = read;
            }

            public object Seen { get; private set; }

            public bool OperationStarted(NotifyOperation operation)
            {
                Seen = _read(operation);
                return true;
            }

            public void OperationCompleted(NotifyOperation operation, bool success)
            {
            }
        }
    }
}
