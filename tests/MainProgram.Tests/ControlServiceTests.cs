using System;
using System.Globalization;
using System.ServiceModel;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Config;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Discovery;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.License;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Custom;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using DRAVEVIO.Robotics.Paint.RobView.UAS;
using DRAVEVIO.Robotics.Paint.RobView.WebServices;
using DRAVEVIO.Robotics.Paint.RobView.WebServices.CmdControl;
using Xunit;
using Client = RvControlCmd.RemoteAPI;

namespace MainProgram.Tests
{
    /// <summary>The part of the main program the control service asks: the UAS.</summary>
    class Host : IRobView
    {
        public readonly UASBase Uas = new UASBase();
        public IPlantStructure PlantStructure => null;
        public IGUI GUI => null;
        public IUAS UAS => Uas;
        public IConfig Config => null;
        public IDiscovery Discovery => null;
        public IPlugins Plugins => null;
        public IUserPlugins UserPlugins => null;
        public IControls Controls => null;
        public ILicense License => DRAVEVIO.Robotics.Paint.RobView.License.License.Current;
        public bool InitializeFinishedAndWaitingForUAS => true;
        public Version Version => new Version(5, 0);
        public string TargetPath => AppDomain.CurrentDomain.BaseDirectory;
        public string DataPath => AppDomain.CurrentDomain.BaseDirectory;
        public CultureInfo ExportCultureInfo => CultureInfo.InvariantCulture;
        public bool IsWindowsAdmin() => false;
        public void BeginInvoke(Action action) => action();
    }

    [Collection("RobView.API")]
    public class ControlServiceTests
    {
        [Fact]
        public void RvControlCmdLogsAUserInAndOutThroughTheService()
        {
            Host host = new Host();
            host.Uas.UASEnabled = true;
            host.Uas.AddUser("anna", "", "en", "secret");
            RobView.API = host;

            CmdControlServiceProcess.StartService();
            try
            {
                var client = new Client.ControlServiceClient(new WSHttpBinding(SecurityMode.None), new EndpointAddress(CmdControlServiceProcess.ConfigURI()));
                Assert.False(client.ReadyForCommand());

                var result = client.SendOperation(new Client.RobViewData { Operation = 5, User = "anna", Password = "secret" });
                Assert.Equal(0, result.Result);
                Assert.Contains("anna has been logged out", result.Message);
                Assert.Null(host.Uas.CurrentUser);

                result = client.SendOperation(new Client.RobViewData { Operation = 5, User = "anna", Password = "wrong" });
                Assert.Equal(-1, result.Result);
                Assert.Contains("Could not login user: anna", result.Message);
                client.Close();
            }
            finally
            {
                CmdControlServiceProcess.StopService();
            }
        }

        [Fact]
        public void CommandsNeedALoggedInUserAndIntegrationModeRules()
        {
            Host host = new Host();
            host.Uas.UASEnabled = true;
            RobView.API = host;
            CmdControlService service = new CmdControlService();

            var result = service.SendOperation(new RobViewData { Operation = 2 });
            Assert.Equal(-1, result.Result);
            Assert.Contains("No user is loged in", result.Message);

            host.Uas.UASEnabled = false;
            result = service.SendOperation(new RobViewData { Operation = 6 });
            Assert.Equal(-2, result.Result);
            Assert.Contains("Could not change remote user to NULL", result.Message);

            result = service.SendOperation(new RobViewData { Operation = 42 });
            Assert.Equal(0, result.Result);
            Assert.Contains("Command: 42 is not supported", result.Message);
        }
    }
}
