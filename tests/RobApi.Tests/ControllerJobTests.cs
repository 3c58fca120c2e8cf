using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RobotController;
using RobotStudio.Services.RobApi;
using RobotStudio.Services.RobApi.Desktop;
using Xunit;

namespace RobApi.Tests
{
    /// <summary>
    /// The controller jobs, against the stand-in controller that the application setting
    /// RobApiContext (App.config) makes RobApiDesktopInit.Initialize install.
    /// </summary>
    [Collection("StandIn")]
    public class ControllerJobTests : IAsyncLifetime
    {
        private static readonly TimeSpan EventTimeout = TimeSpan.FromSeconds(10);

        private StandInController _controller;
        private RobControllerConnection _conn;

        public async Task InitializeAsync()
        {
            RobApiDesktopInit.Initialize(registerRobApiComProvider: false, enableServerCertificateValidationWithDefaultUI: false);
            _controller = ((StandInRobApiContext)RobApiSetup.LocalContext).Controller;
            _conn = await ConnectAsync();
        }

        public async Task DisposeAsync()
        {
            await _conn.DisposeAsync();
        }

        /// <summary>
        /// Connects to the controller netscan finds and logs on, as the controller API does.
        /// </summary>
        private static async Task<RobControllerConnection> ConnectAsync()
        {
            var found = await RobNetscan.Local.GetAllControllersAsync();
            var conn = await RobControllerConnection.Connect(found.Single().SystemId);
            await conn.Login(RobCredentials.Default);
            return conn;
        }

        private static async Task<T> WithTimeout<T>(Task<T> task)
        {
            Assert.True(await Task.WhenAny(task, Task.Delay(EventTimeout)) == task, "no event arrived");
            return await task;
        }

        [Fact]
        public void ConnectsToTheControllerNetscanFindsAndLogsOn()
        {
            Assert.True(_conn.IsConnected);
            Assert.Equal("Default User", _conn.LoggedInUser);
            Assert.Equal("StandIn", _conn.ControllerInfo.SystemName);
            Assert.False(_conn.IsRWS);
        }

        [Fact]
        public async Task ReadsStateAndMode()
        {
            Assert.Equal(RobControllerOperatingMode.Auto, await _conn.Controller.GetOperatingMode());
            await _conn.Controller.SetControllerState(RobControllerState.MotorsOn);
            Assert.Equal(RobControllerState.MotorsOn, await _conn.Controller.GetControllerState());
            await _conn.Controller.SetControllerState(RobControllerState.MotorsOff);
            Assert.Equal(RobControllerState.MotorsOff, await _conn.Controller.GetControllerState());
        }

        [Fact]
        public async Task ReadsAndWritesRapidData()
        {
            _controller.DeclareRapidData("T_ROB1", "MainModule", "nCount", "0");
            const string url = "/RAPID/T_ROB1/MainModule/nCount";

            await _conn.Mastership.Request(RobMastershipResource.RAPID);
            await _conn.RobData.SetValue(url, "42", false);
            await _conn.Mastership.Release(RobMastershipResource.RAPID);

            Assert.Equal("42", await _conn.RobData.GetValue(url));
            Assert.Equal("42", await _conn.Rapid.ReadRapidData(url));
        }

        [Fact]
        public async Task ReadsARecordRapidDataWhole()
        {
            _controller.DeclareRapidData("T_ROB1", "MainModule", "pHome", "[100,0,500]", "pos");

            Assert.Equal("[100,0,500]", await _conn.Rapid.ReadRapidData("/RAPID/T_ROB1/MainModule/pHome"));
        }

        [Fact]
        public async Task ReadsAndWritesIOSignals()
        {
            _controller.AddSignal("doSpray", "DO");
            _controller.AddSignal("aoFlow", "AO");

            await _conn.IO.WriteIOSignal("doSpray", RobIOSignalWriteMode.Value, new RobIOSignalValue { IsDigital = true, DigitalValue = 1 }, new RobIOSignalWriteArguments(), false, false);
            await _conn.IO.WriteIOSignal("aoFlow", RobIOSignalWriteMode.Value, new RobIOSignalValue { IsDigital = false, AnalogValue = 2.5f }, new RobIOSignalWriteArguments(), false, false);

            Assert.Equal(1u, (await _conn.IO.GetIOSignalProperties("doSpray")).LogicalValue.DigitalValue);
            Assert.Equal(2.5f, (await _conn.IO.GetIOSignalProperties("aoFlow")).LogicalValue.AnalogValue);
            var found = await _conn.IO.SearchIOSignals(new RobIOSignalSearchProperties { Method = RobIOSignalSearchMethod.ByName, Name = "doSpray" });
            Assert.Equal(RobIOSignalType.DO, found.Single().Type);
        }

        [Fact]
        public async Task SubscriptionsDeliverEvents()
        {
            _controller.AddSignal("diReady", "DI");
            var signalEvent = new TaskCompletionSource<uint>();
            var stateEvent = new TaskCompletionSource<RobControllerState>();
            uint signalCookie = await _conn.IO.SubscribeOnIOSignal("diReady", false, (name, value, state) => signalEvent.TrySetResult(value.DigitalValue));
            uint stateCookie = await _conn.Controller.SubscribeOnStateChange(state => stateEvent.TrySetResult(state));

            await _conn.IO.WriteIOSignal("diReady", RobIOSignalWriteMode.Value, new RobIOSignalValue { IsDigital = true, DigitalValue = 1 }, new RobIOSignalWriteArguments(), false, false);
            await _conn.Controller.SetControllerState(RobControllerState.MotorsOn);

            Assert.Equal(1u, await WithTimeout(signalEvent.Task));
            Assert.Equal(RobControllerState.MotorsOn, await WithTimeout(stateEvent.Task));
            await _conn.TryUnsubscribe(new[] { signalCookie, stateCookie });
            await _conn.Controller.SetControllerState(RobControllerState.MotorsOff);
        }

        [Fact]
        public async Task ReadsTheEventLog()
        {
            var written = new TaskCompletionSource<uint>();
            await _conn.EventLog.Subscribe(seqNo => written.TrySetResult(seqNo));
            _controller.WriteEventLog(1, 10015, "Warning", "T_ROB1", "MainModule");
            uint seqNo = await WithTimeout(written.Task);

            var message = (await _conn.EventLog.GetMessages(1)).Single(m => m.SeqNo == seqNo);

            Assert.Equal(10015, message.Number);
            Assert.Equal(RobEventLogMessageType.Warning, message.Type);
            Assert.Equal(new[] { "T_ROB1", "MainModule" }, message.Arguments);
        }

        [Fact]
        public async Task RequestsAndReleasesMastership()
        {
            await _conn.Mastership.Request(RobMastershipResource.RAPID);
            var held = await _conn.Mastership.GetInfo(RobMastershipResource.RAPID);
            await _conn.Mastership.Release(RobMastershipResource.RAPID);
            var released = await _conn.Mastership.GetInfo(RobMastershipResource.RAPID);

            Assert.True(held.HeldByMe);
            Assert.Equal(RobMastershipStatus.HeldRemote, held.Status);
            Assert.Equal(RobMastershipStatus.None, released.Status);
        }

        [Fact]
        public async Task TransfersFiles()
        {
            string local = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mod");
            string back = local + ".back";
            File.WriteAllText(local, "MODULE Paint\nENDMODULE\n");
            try
            {
                await _conn.FileTransfer.PutFile(local, "$HOME/Paint.mod");
                var listed = await _conn.FileTransfer.ListDirectory("$HOME");
                await _conn.FileTransfer.GetFile("$HOME/Paint.mod", back);

                Assert.True(File.Exists(Path.Combine(_controller.Folder, "HOME", "Paint.mod")));
                Assert.Contains(listed, f => Path.GetFileName(f.Path) == "Paint.mod");
                Assert.Equal(File.ReadAllText(local), File.ReadAllText(back));
            }
            finally
            {
                File.Delete(local);
                File.Delete(back);
            }
        }
    }
}
