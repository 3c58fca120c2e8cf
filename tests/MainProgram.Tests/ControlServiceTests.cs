using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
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
using DRAVEVIO.Robotics.Paint.RobView.Configuration;
using DRAVEVIO.Robotics.Paint.RobView.UAS;
using DRAVEVIO.Robotics.Paint.RobView.WebServices;
using DRAVEVIO.Robotics.Paint.RobView.WebServices.CmdControl;
using Xunit;
using Client = RvControlCmd.RemoteAPI;

namespace MainProgram.Tests
{
    /// <summary>The part of the main program the control service asks: the UAS, and a plug-in list with no plug-ins.</summary>
    class Host : IRobView, IPlugins
    {
        public readonly UASBase Uas = new UASBase();
        public IPlantStructure PlantStructure => null;
        public IGUI GUI => null;
        public IUAS UAS => Uas;
        public IConfig Config => null;
        public IDiscovery Discovery => null;
        public IPlugins Plugins => this;
        public IPlugin GetPluginByName(string name) => null;
        public System.Collections.Generic.IList<IPlugin> GetPluginApps() => new IPlugin[0];
        public bool ActivatePlugin(string name, ActivationData data = null) => false;
        public bool ActivatePlugin(IPlugin plugin, ActivationData data) => false;
        public IPlugin GetActivePlugin() => null;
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

        /// <summary>
        /// As RobView.Initialize and StartCmdService do it (the RobView class does not load under Mono: its
        /// OperatorLog field is a WPF host). Main of the copy below.
        /// </summary>
        internal static void StartAsTheProgram()
        {
            Host host = new Host();
            host.Uas.UASEnabled = true;
            host.Uas.AddUser("anna", "", "en", "secret");
            RobView.API = host;
            if (new Config().StartCmdControlService)
                CmdControlServiceProcess.StartService();
        }

        [Fact]
        public void ShippedConfigWithTheSettingSetStartsTheServiceForRvControlCmd()
        {
            XDocument config = XDocument.Load(typeof(Config).Assembly.Location + ".config");
            config.Descendants("setting").Single(s => (string)s.Attribute("name") == "StartCmdControlService").Element("value").Value = "True";
            // The settings come from the running program's exe.config: a copy of this assembly runs as the program.
            string program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RobViewProgram.exe");
            File.Copy(typeof(ControlServiceTests).Assembly.Location, program, true);
            config.Save(program + ".config");
            AppDomain domain = AppDomain.CreateDomain("RobView", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = program + ".config" });
            try
            {
                domain.ExecuteAssembly(program, new[] { "control" });
                var client = new Client.ControlServiceClient(new WSHttpBinding(SecurityMode.None), new EndpointAddress(CmdControlServiceProcess.ConfigURI()));

                var result = client.SendOperation(new Client.RobViewData { Operation = 6, User = "anna", Password = "secret", RemoteUser = "bob" });
                Assert.Equal(0, result.Result);
                Assert.Contains("Remote user has been changed to bob", result.Message);

                result = client.SendOperation(new Client.RobViewData { Operation = 1, PluginToStart = "NoSuch" });
                Assert.Equal(-2, result.Result);
                Assert.Contains("Could not find plugin: NoSuch", result.Message);

                Assert.Contains("anna has been logged out", client.SendOperation(new Client.RobViewData { Operation = 5 }).Message);
                client.Close();
            }
            finally
            {
                // Not unloaded: Mono crashes when a domain goes while its service listener thread still runs.
                domain.DoCallBack(CmdControlServiceProcess.StopService);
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
