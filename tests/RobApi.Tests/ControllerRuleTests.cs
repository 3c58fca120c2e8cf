using System;
using System.Linq;
using System.Threading.Tasks;
using RobotController;
using RobotStudio.Services.RobApi;
using RobotStudio.Services.RobApi.Desktop;
using Xunit;

namespace RobApi.Tests
{
    /// <summary>
    /// The rules and error paths the controller jobs rest on.
    /// </summary>
    [Collection("StandIn")]
    public class ControllerRuleTests : IAsyncLifetime
    {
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
            _controller.SetOperatingMode("auto");
            await _conn.DisposeAsync();
        }

        private async Task<RobControllerConnection> ConnectAsync()
        {
            var conn = await RobControllerConnection.Connect(_controller.SystemId);
            await conn.Login(RobCredentials.Default);
            return conn;
        }

        [Fact]
        public async Task ConnectingToAControllerNetscanDoesNotListFails()
        {
            var ex = await Assert.ThrowsAsync<RobApiException>(() => RobControllerConnection.Connect(Guid.NewGuid().ToString()));
            Assert.Equal(RobHResult.ROBAPI_E_NOTFOUND, ex.RobHResult);
        }

        [Fact]
        public async Task ControllerErrorsBecomeExceptionsUnlessTheCallTolerates()
        {
            const string url = "/RAPID/T_ROB1/MainModule/noSuchData";

            var ex = await Assert.ThrowsAsync<RobApiException>(() => _conn.RobData.GetValue(url));

            Assert.Equal(RobHResult.SYS_CTRL_E_NO_SUCH_SYMBOL, ex.RobHResult);
            Assert.Null(await _conn.RobData.TryGetValue(url));
        }

        [Fact]
        public async Task IOWritesAreBlockedWhileARealControllerIsInManualMode()
        {
            _controller.AddSignal("doLamp", "DO");
            var one = new RobIOSignalValue { IsDigital = true, DigitalValue = 1 };
            _controller.SetOperatingMode("manr");

            var ex = await Assert.ThrowsAsync<RobApiException>(() => _conn.IO.WriteIOSignal("doLamp", RobIOSignalWriteMode.Value, one, new RobIOSignalWriteArguments(), false, false));
            var result = await _conn.IO.TryWriteIOSignal("doLamp", RobIOSignalWriteMode.Value, one, new RobIOSignalWriteArguments(), false, false);

            Assert.Equal(RobHResult.SYS_CTRL_E_IO_BLOCKED_IN_MANUAL_MODE, ex.RobHResult);
            Assert.Equal(RobHResult.SYS_CTRL_E_IO_BLOCKED_IN_MANUAL_MODE, (RobHResult)result.Status);
            Assert.Equal(0u, (await _conn.IO.GetIOSignalProperties("doLamp")).LogicalValue.DigitalValue);
        }

        [Fact]
        public async Task MastershipHeldByAnotherClientIsNotMine()
        {
            var other = await ConnectAsync();
            try
            {
                await other.Mastership.Request(RobMastershipResource.RAPID);

                var ex = await Assert.ThrowsAsync<RobApiException>(() => _conn.Mastership.Request(RobMastershipResource.RAPID));
                var info = await _conn.Mastership.GetInfo(RobMastershipResource.RAPID);

                Assert.Equal(RobHResult.SYS_CTRL_E_RESOURCE_HELD, ex.RobHResult);
                Assert.Equal(RobMastershipStatus.HeldRemote, info.Status);
                Assert.False(info.HeldByMe);
                Assert.Equal("Default User", info.LoginInfo.UserName);
            }
            finally
            {
                await other.LogoffUser();
                await other.DisposeAsync();
            }
        }

        [Fact]
        public async Task ALostConnectionFailsCommandsAndLogsOnAgainWhenItReturns()
        {
            int changes = 0;
            var downAndUp = new TaskCompletionSource<object>();
            _conn.ConnectionStateChanged += (s, e) => { if (++changes == 2) downAndUp.TrySetResult(null); };
            uint uid = RobApi1Helper.GetUid(_conn);

            _controller.SetNetworkUp(false);
            var ex = await Assert.ThrowsAsync<RobApiException>(() => _conn.Controller.GetControllerState());
            _controller.SetNetworkUp(true);
            await _conn.Controller.GetOperatingMode();

            Assert.Equal(RobHResult.ROB_E_NOTCONNECTED, ex.RobHResult);
            Assert.True(await Task.WhenAny(downAndUp.Task, Task.Delay(10000)) == downAndUp.Task);
            Assert.True(_conn.IsConnected);
            Assert.NotEqual(uid, RobApi1Helper.GetUid(_conn));
            Assert.Equal("Default User", _conn.LoggedInUser);
        }

        [Fact]
        public async Task ServicesOfALaterRobotWareFailWithoutAsking()
        {
            await Assert.ThrowsAsync<NotSupportedException>(() => _conn.Controller.GetNetworkInterfaces());
        }

        [Fact]
        public async Task TheEventLogIsReadFromAGivenMessageOnAndAtMostAGivenNumber()
        {
            for (int i = 0; i < 4; i++)
                _controller.WriteEventLog(2, 20000 + i, "Information");
            var all = await _conn.EventLog.GetMessages(2);

            var page = await _conn.EventLog.GetMessages(2, all[0].SeqNo, 2);

            Assert.Equal(4, all.Length);
            Assert.Equal(new[] { 20001, 20002 }, page.Select(m => m.Number));
        }
    }
}
