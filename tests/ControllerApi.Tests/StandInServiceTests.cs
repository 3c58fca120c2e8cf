using System;
using System.Linq;
using System.Threading;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Discovery;
using DRAVEVIO.Robotics.Controllers.EventLogDomain;
using RobotController;
using RobotStudio.Services.RobApi;
using Xunit;

namespace ControllerApi.Tests
{
    /// <summary>
    /// Log-on, the configuration database and the event-log texts of the controller API against
    /// the stand-in controller's users, configuration files and text files.
    /// </summary>
    [Collection("StandIn")]
    public class StandInServiceTests : IDisposable
    {
        private readonly Controller _controller;

        public StandInServiceTests()
        {
            // An English user interface: the controller API reads the event log texts of its language.
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = new System.Globalization.CultureInfo("en-US");
            var scanner = new NetworkScanner();
            scanner.Scan();
            _controller = Controller.Connect(scanner.Controllers.Single(), ConnectionType.Standalone);
        }

        public void Dispose() => _controller.Dispose();

        [Fact]
        public void LogonWithAWrongPasswordIsRefused()
        {
            Assert.ThrowsAny<Exception>(() => _controller.Logon(new UserInfo("Default User", "wrong")));
        }

        [Fact]
        public void ReadsTheConfigurationDatabase()
        {
            Assert.Equal("DO", _controller.Configuration.Read("EIO", "EIO_SIGNAL", "doReady", "SignalType"));
            Assert.Equal("5400-12345", _controller.MotionSystem.ActiveMechanicalUnit.SerialNumber);
        }

        [Fact]
        public void EventLogMessageHasTheTitleAndBodyOfItsTextFile()
        {
            var written = new ManualResetEventSlim();
            EventLogMessage message = null;
            _controller.EventLog.MessageWritten += (s, e) => { if (e.Message.Number == 1058) { message = e.Message; written.Set(); } };
            ((StandInRobApiContext)RobApiSetup.LocalContext).Controller.WriteEventLog(7, 1058, "Warning", "doReady");
            Assert.True(written.Wait(10000));
            Assert.Equal("Signal doReady not ready", message.Title);
            Assert.Contains("The IO signal doReady did not become ready in time.", message.Body);
        }
    }
}
