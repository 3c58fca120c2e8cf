using System;
using System.IO;
using System.Linq;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Discovery;
using RobotController;
using RobotStudio.Services.RobApi;
using Xunit;

namespace ControllerApi.Tests
{
    /// <summary>
    /// The controller API's jobs against the stand-in controller that the application setting
    /// RobApiContext (App.config) installs when the network scanner first starts.
    /// </summary>
    [Collection("StandIn")]
    public class ControllerApiJobTests : IDisposable
    {
        private readonly NetworkScanner _scanner = new NetworkScanner();
        private readonly StandInController _standIn;
        private Controller _controller;

        public ControllerApiJobTests()
        {
            _standIn = ((StandInRobApiContext)RobApiSetup.LocalContext).Controller;
        }

        public void Dispose()
        {
            _controller?.Dispose();
        }

        private Controller Connect()
        {
            _scanner.Scan();
            return _controller = Controller.Connect(_scanner.Controllers.Single(), ConnectionType.Standalone);
        }

        [Fact]
        public void NetworkScannerFindsTheController()
        {
            _scanner.Scan();
            ControllerInfo info = _scanner.Controllers.Single();
            Assert.Equal(Guid.Parse(_standIn.SystemId), info.SystemId);
            Assert.Equal("StandIn", info.SystemName);
            Assert.Equal("127.0.0.1", info.IPAddress.ToString());
            Assert.Equal(new Version(6, 15, 0, 0), info.Version);
        }

        [Fact]
        public void ConnectsAndLogsOnTheDefaultUser()
        {
            Controller controller = Connect();
            Assert.True(controller.Connected);
            Assert.Equal("StandIn", controller.Name);
            Assert.Equal(new Version(6, 15, 0, 0), controller.RobotWare.Version);
        }

        [Fact]
        public void ReadsStateAndOperatingMode()
        {
            Controller controller = Connect();
            Assert.Equal(ControllerOperatingMode.Auto, controller.OperatingMode);
            Assert.Equal(ControllerState.MotorsOff, controller.State);
        }
    
        [Fact]
        public void RequestsAndReleasesRapidMastership()
        {
            Controller controller = Connect();
            using (DRAVEVIO.Robotics.Controllers.Mastership.Request(controller.Rapid))
                Assert.True(controller.Rapid.IsMaster);
            Assert.False(controller.Rapid.IsMaster);
        }

        [Fact]
        public void GetDirectoryOfAMissingSourceKeepsTheLocalDirectory()
        {
            Controller controller = Connect();
            string local = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(local);
            File.WriteAllText(Path.Combine(local, "keep.txt"), "data");
            try
            {
                Assert.ThrowsAny<Exception>(() => controller.FileSystem.GetDirectory("NoSuchDirectory", local, true));
                Assert.True(File.Exists(Path.Combine(local, "keep.txt")));
            }
            finally
            {
                if (Directory.Exists(local))
                    Directory.Delete(local, true);
            }
        }
    }
}
