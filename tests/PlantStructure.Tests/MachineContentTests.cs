using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup;
using DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup.Model;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.IPAddressControl;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructure.GUI;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.Types;
using DRAVEVIO.Robotics.Paint.RobView.Plugin;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using Moq;
using Xunit;
using ControllerScanner = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.ControllerScanner;
using MappingServer = DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup.ServerInfo;
using PlantStructureModel = DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.PlantStructure;

namespace PlantStructure.Tests
{
    /// <summary>
    /// Machines added for a test to the plant (one per process) and removed after it, with the
    /// controller plug-in's and the IPS's types registered as the plug-in loader registers them,
    /// the stand-in controller (App.config) and the ICI stand-in on 127.0.0.1.
    /// </summary>
    [Collection("plant")]
    public class MachineContentTests
    {
        private readonly PlantStructureFixture _f;

        static MachineContentTests()
        {
            foreach (Type t in typeof(IRC5Controller).Assembly.GetTypes())
            {
                if (t.GetCustomAttributes(typeof(RobotControllerInfo), true).Length == 1)
                    PlantStructureFactory.RobotControllerTypes.Add(new RobotControllerType(t));
                else if (t.IsSubclassOf(typeof(ControllerScanner)) && !t.IsAbstract)
                    PlantStructureFactory.RobotControllerScannerTypes.Add(new RobotControllerScannerType(t));
            }
            PlantStructureFactory.IPSScannerTypes.Add(new IPSScannerType(typeof(DRAVEVIO.Robotics.Paint.RobView.IPS.IPSScanner)));
        }

        public MachineContentTests(PlantStructureFixture f)
        {
            _f = f;
            var host = Mock.Get(RobView.API);
            host.Setup(h => h.IsWindowsAdmin()).Returns(true);
            host.Setup(h => h.PlantStructure).Returns(f.Plant);
            host.Setup(h => h.DataPath).Returns(f.Root);
        }

        /// <summary>
        /// Runs the test on a new machine of Cell 2, removed afterwards with what it holds: an IPS once it
        /// has analysed its configuration, as one a user adds is.
        /// </summary>
        private void OnNewMachine(Action<Machine> test)
        {
            Cell cell = (Cell)_f.Plant.GetAllElements<ICell>().Single(c => c.Name == "Cell 2");
            Machine machine = cell.CreateMachine("Content");
            bool analysed = false;
            machine.IPSCreated += (m, ips) => ips.OnConfigAnalysed += i => analysed = true;
            try
            {
                test(machine);
                // The analysis reads the signals of every device (the devices stay for the next IPS at
                // this address) and writes the IPS's cache into its folder.
                Pump(() => machine.IPS == null || analysed);
            }
            finally
            {
                machine.DeleteController();
                machine.DeleteIPS();
                cell.RemoveElement(machine);
            }
        }

        private static void Pump(Func<bool> done)
        {
            for (int i = 0; i < 1500 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(done());
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>Lists what the browser's scan found, picks the single row and adds it.</summary>
        private static string[] PickAndAdd(Form browser, string list, string add)
        {
            browser.Show();
            ListView found = Find<ListView>(browser, list);
            Pump(() => found.Items.Count > 0);
            ListViewItem row = found.Items.Cast<ListViewItem>().Single();
            row.Selected = true;
            Application.DoEvents();
            Find<Button>(browser, add).PerformClick();
            Assert.Equal(DialogResult.OK, browser.DialogResult);
            return row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
        }

        [Fact]
        public void ControllerBrowserListsTheStandInControllerAndAddsItToTheMachine()
        {
            OnNewMachine(machine =>
            {
                using (var browser = new ControllerBrowser(machine))
                {
                    // Netscan is chosen when the browser opens, and its scan starts at once.
                    Assert.Equal(new[] { "RW6", "127.0.0.1", "StandIn", "StandIn", "6.15.0.0" }, PickAndAdd(browser, "lvControllers", "btnAdd"));
                }
                Assert.Equal("127.0.0.1", machine.Controller.IPAddress);
                Assert.Equal("RW6", ((DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.RobotControllerBase)machine.Controller).TypeName);
            });
        }

        [Fact]
        public void IpsBrowserListsTheIciNodeAndAddsItToTheMachine()
        {
            OnNewMachine(machine =>
            {
                using (var browser = new IPSBrowser())
                {
                    browser.Databind(machine);
                    browser.Show();
                    // One node is chosen when the browser opens; the ICI stand-in answers at 127.0.0.1.
                    Find<IPAddressControl>(browser, "txtIPStart").Text = "127.0.0.1";
                    Find<Button>(browser, "btnScanIPS").PerformClick();
                    Assert.Equal("127.0.0.1", PickAndAdd(browser, "lvIPS", "btnAddIPS")[0]);
                }
                Assert.Equal("127.0.0.1", machine.IPS.IPAddress);
            });
        }

        [Fact]
        public void GlobalMappingResolvesATagOfTheIpsServerAndFollowsItsValue()
        {
            OnNewMachine(machine =>
            {
                IIPS ips = machine.CreateIPS("127.0.0.1");
                Assert.True(SpinWait.SpinUntil(() => ips.IsReady, 30000), ips.ConnectionStatus);
                var mapping = new GlobalMapping();
                mapping.ServerInfos.Add(new MappingServer("ips", ((IServer)ips.DataServer).Name));
                mapping.MappingTagInfos.Add(new MappingTagInfo("Flow", "ObjectModel.Pump1.Signal.Value", "ips", "Fast"));
                try
                {
                    GlobalTaglist.Instance.Save(mapping);
                    Assert.True(SpinWait.SpinUntil(() => GlobalTaglist.Instance.GetTag("flow") != null, 10000));
                    ips.FindDeviceByName("Pump1").FindSignalByName("Value").Value = 42.5;
                    Assert.True(SpinWait.SpinUntil(() => 42.5.Equals(GlobalTaglist.Instance.GetTag("Flow").Value), 5000));
                }
                finally
                {
                    GlobalTaglist.Instance.Save(new GlobalMapping());
                }
            });
        }

        [Fact]
        public void GlobalMappingBindsTheServerOfItsOwnNameWhenAnotherServerNameBeginsIt()
        {
            OnNewMachine(machine =>
            {
                IIPS ips = machine.CreateIPS("127.0.0.1");
                Assert.True(SpinWait.SpinUntil(() => ips.IsReady, 30000), ips.ConnectionStatus);
                // A data server met first in the plant, named as the start of the IPS server's name.
                string name = ((IServer)ips.DataServer).Name;
                Assert.StartsWith("IPS", name);
                IServer other = machine.CreateServer(ServerTypes.DataServer, "IPS", "TestData", "P", "A", "127.0.0.1", "");
                var mapping = new GlobalMapping();
                mapping.ServerInfos.Add(new MappingServer("ips", name));
                mapping.MappingTagInfos.Add(new MappingTagInfo("Flow", "ObjectModel.Pump1.Signal.Value", "ips", "Fast"));
                try
                {
                    GlobalTaglist.Instance.Save(mapping);
                    Assert.True(SpinWait.SpinUntil(() => GlobalTaglist.Instance.GetTag("Flow") != null, 10000));
                }
                finally
                {
                    GlobalTaglist.Instance.Save(new GlobalMapping());
                    machine.DeleteServer((ServerBase)other);
                }
            });
        }

        [Fact]
        public void SignalTreeShowsOnlyTheLastBrowseWhenRefreshRunsDuringABrowse()
        {
            var browses = new List<Tuple<TagFound, TagSearchComplete>>();
            var server = new Mock<IDataServer>();
            server.Setup(s => s.Name).Returns("Data");
            server.Setup(s => s.BrowseTags(It.IsAny<TagFound>(), It.IsAny<TagSearchComplete>()))
                .Callback<TagFound, TagSearchComplete>((found, complete) => { lock (browses) browses.Add(Tuple.Create(found, complete)); });
            // The nodes add children through the dispatcher that the tree's model takes when it is built
            // (here its control, which hosts WPF, cannot be): this thread's.
            typeof(SignalTreeViewViewModel).GetField("_guiDispatcher", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, System.Windows.Threading.Dispatcher.CurrentDispatcher);
            var node = new ServerViewModel(null, null, server.Object);
            node.RefreshCommand.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => { lock (browses) return browses.Count == 1; }, 5000));
            node.RefreshCommand.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => { lock (browses) return browses.Count == 2; }, 5000));
            browses[0].Item1(server.Object, new TagMetadata("Old.A"));
            browses[1].Item1(server.Object, new TagMetadata("New.B"));
            browses[0].Item2(server.Object, null, SearchResult.Success);
            browses[1].Item2(server.Object, null, SearchResult.Success);
            Assert.Equal(new[] { "New" }, node.Children.Cast<ServerSignalGroupViewModel>().Select(c => c.Name));
        }

        private static IMapping Mapping(string type)
        {
            var mapping = new Mock<IMapping>();
            mapping.Setup(m => m.Type).Returns(type);
            mapping.Setup(m => m.GetEnumerator()).Returns(() => new Dictionary<int, string> { { 1, type } }.GetEnumerator());
            return mapping.Object;
        }

        [Fact]
        public void AliasEditorListsOneMappingOfEachType()
        {
            IMapping[] mappings = { Mapping("Material"), Mapping("Material"), Mapping("Program") };
            var alias = new Mock<IAliasMapping>();
            alias.Setup(a => a.GetEnumerator()).Returns(() => ((IEnumerable<IMapping>)mappings).GetEnumerator());
            var paint = new Mock<IPaint>();
            paint.Setup(p => p.AliasMapping).Returns(alias.Object);
            var machine = new Mock<IMachine>();
            machine.Setup(m => m.GetProcess<IPaint>()).Returns(paint.Object);
            var selector = new Mock<IMachineSelector>();
            selector.Setup(s => s.Selected).Returns(machine.Object);
            var plant = new Mock<IPlantStructure>();
            plant.Setup(p => p.Selector.ShowMachineSelector(It.IsAny<object>())).Returns(selector.Object);
            var host = Mock.Get(RobView.API);
            host.Setup(h => h.PlantStructure).Returns(plant.Object);
            try
            {
                using (var editor = new AliasEditor { Plugin = new Mock<IPlugin>().Object })
                {
                    editor.InitPlugin();
                    var list = (ToolStripComboBox)typeof(AliasEditor).GetField("cbMappings", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editor);
                    Pump(() => list.Items.Count > 0);
                    Assert.Equal(new[] { mappings[0], mappings[2] }, list.Items.Cast<IMapping>());
                }
            }
            finally
            {
                host.Setup(h => h.PlantStructure).Returns(_f.Plant);
            }
        }
    }
}
