using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using DRAVEVIO.Robotics.Paint.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.DefaultSelectors;
using DRAVEVIO.Robotics.Paint.RobView.DefaultSelectors.Machine;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructure.GUI;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.Types;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using Moq;
using Xunit;
using PlantStructureModel = DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.PlantStructure;

namespace PlantStructure.Tests
{
    /// <summary>
    /// A plant structure folder as the program opens it at start (new PlantStructure(path)): two
    /// cells, a machine with a data server, and a server whose type no plug-in brings.
    /// </summary>
    public class PlantStructureFixture
    {
        public readonly string Root = TestHost.NewFolder("plant");
        public readonly PlantStructureModel Plant;

        public PlantStructureFixture()
        {
            TestHost.Start();
            PlantStructureFactory.ServerTypes.Add(new ServerType(typeof(TestDataServer)));
            Write("Cell1", "Cell", "Cell 1", "c1", null);
            Write("Cell1/M1", "Machine", "M1", "m1", null);
            Write("Cell1/M1/Data1", "Server", "Data1", "s1",
                "ServerType=DataServer ServerProtocol=TestData DataProgId=P AlarmProgId=A IPAddress=127.0.0.1 Root=");
            Write("Cell1/M1/Ghost", "Server", "Ghost", "s2",
                "ServerType=DataServer ServerProtocol=NoSuchType DataProgId=P AlarmProgId=A IPAddress=127.0.0.1 Root=");
            Write("Cell2", "Cell", "Cell 2", "c2", null);
            Plant = new PlantStructureModel(Root);
        }

        public void Write(string folder, string type, string name, string id, string configuration)
        {
            string dir = Path.Combine(Root, folder);
            Directory.CreateDirectory(dir);
            string config = configuration == null ? "" :
                "<Configuration " + string.Join(" ", configuration.Split(' ').Select(a => a.Split('=')[0] + "=\"" + a.Split('=')[1] + "\"")) + " />";
            File.WriteAllText(Path.Combine(dir, "Element.xml"),
                string.Format("<Element Type=\"{0}\" Name=\"{1}\" Id=\"{2}\">{3}</Element>", type, name, id, config));
        }
    }

    [CollectionDefinition("plant")]
    public class PlantCollection : ICollectionFixture<PlantStructureFixture> { }

    [Collection("plant")]
    public class PlantStructureTests
    {
        private readonly PlantStructureFixture _f;

        public PlantStructureTests(PlantStructureFixture f)
        {
            _f = f;
        }

        private Cell Cell(string name)
        {
            return (Cell)_f.Plant.GetAllElements<ICell>().Single(c => c.Name == name);
        }

        [Fact]
        public void LoadsCellsMachinesAndTheirServersFromTheFolder()
        {
            Assert.Equal(new[] { "Cell 1", "Cell 2" }, _f.Plant.Cells.Select(c => c.Name));
            IMachine m1 = Cell("Cell 1").Machines.Single();
            Assert.Equal("M1", m1.Name);
            Assert.Same(Cell("Cell 1"), m1.Parent);
            Assert.Same(Cell("Cell 1"), _f.Plant.ActiveCell);

            // The server whose protocol no plug-in registered is left out; the other is built by its type.
            TestDataServer data = Assert.IsType<TestDataServer>(m1.Servers.Single());
            Assert.Equal("Data1", data.Name);
            Assert.Equal("P", data.DataProgId);
            Assert.Same(m1, data.ParentMachine);
            Assert.Same(m1, _f.Plant.GetMachine("Data1"));
            Assert.True(PlantStructureModel.Contains<IMachine>("M1"));
            Assert.Contains(m1, Cell("Cell 1").Layout.MachineLocations.Keys);
            Assert.Throws<ArgumentException>(() => PlantStructureFactory.CreateServer(ServerTypes.DataServer, "X", "NoSuchType", "", "", "", "", _f.Root, m1));
        }

        [Fact]
        public void SetupAddsRenamesSavesAndRemovesAMachine()
        {
            var control = new PlantStructureControl();
            control.Init(_f.Plant);
            bool machineSelected = false;
            control.MachineSelected += (s, e) => machineSelected = e.MachineSelected;

            // The setup page adds to the active cell when no cell is selected.
            _f.Plant.ActiveCell = Cell("Cell 2");
            Machine added = control.AddMachine();
            Assert.Equal("Machine 1", added.Name);
            Assert.True(machineSelected);
            Assert.Same(added, Cell("Cell 2").Machines.Single());
            string file = Path.Combine(_f.Root, "Cell2", "Machine 1", "Element.xml");
            Assert.True(File.Exists(file));

            added.Name = "Paint robot";
            var saved = new XmlDocument();
            saved.Load(file);
            Assert.Equal("Paint robot", saved.DocumentElement.GetAttribute("Name"));
            Assert.Equal("Machine", saved.DocumentElement.GetAttribute("Type"));

            // A fresh read of the folder finds the machine in its cell under its new name.
            var reread = new PlantStructureInfo((DRAVEVIO.Robotics.Paint.XML.XmlDocument)null, _f.Root);
            Assert.Equal("Paint robot", reread.Cells.Single(c => c.Name == "Cell 2").Machines.Single().Name);

            IElement removed = null;
            _f.Plant.ElementRemoved += e => removed = e;
            control.RemoveMachine();
            Assert.Same(added, removed);
            Assert.Empty(Cell("Cell 2").Machines);
            Assert.False(Directory.Exists(Path.GetDirectoryName(file)));
            Assert.False(PlantStructureModel.Contains<IMachine>("Paint robot"));
            _f.Plant.ActiveCell = null;
        }

        [Fact]
        public void ServerDialogOpenedToEditAServerKeepsItsName()
        {
            IMachine m1 = Cell("Cell 1").Machines.Single();
            using (var dialog = new ServerProperties(m1, m1.Servers.Single()))
            {
                Assert.Equal("Data1", dialog.ConnectionName);
            }
        }

        [Fact]
        public void ServerDialogKeepsTheConnectionNameWhenTheUserPicksAnotherFoundServer()
        {
            IMachine m1 = Cell("Cell 1").Machines.Single();
            using (var dialog = new ServerProperties(m1, null))
            {
                dialog.ConnectionName = "Paint data";
                var list = (System.Windows.Forms.ListView)typeof(ServerProperties)
                    .GetField("lvServers", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(dialog);
                IntPtr handle = list.Handle;
                foreach (string name in new[] { "OPC.A", "OPC.B" })
                    list.Items.Add(name, name, 0).Tag = new ServerLocationData(ServerTypes.DataServer, "TestData", name, "127.0.0.2", "P", "A", "");

                // Picking the second found server deselects the first (the event comes once with no selection).
                list.Items[0].Selected = true;
                list.Items[1].Selected = true;
                System.Windows.Forms.Application.DoEvents();
                Assert.Equal("Paint data", dialog.ConnectionName);
            }
        }

        [Fact]
        public void MachineSelectorSelectsTheOnlyMachineOfTheActiveCellAndTellsTheMainWindow()
        {
            var plugin = new Mock<IPlugin>();
            plugin.Setup(p => p.Name).Returns("Brush Editor");
            IBaseGUISelector shown = null;
            string shownFor = "";
            ((Selector)_f.Plant.Selector).SelectorChangedEvent += (s, name) => { shown = s; shownFor = name; };

            IMachineSelector selector = _f.Plant.Selector.ShowMachineSelector(plugin.Object);
            Assert.Same(MachineSelector.Current, selector);
            Assert.Same(MachineSelector.Current, shown);
            Assert.Equal("Brush Editor", shownFor);

            using (var changed = new ManualResetEvent(false))
            {
                IMachine reported = null;
                EventHandler<MachineSelectorEventArgs> handler = (s, e) => { reported = e.Machine; changed.Set(); };
                selector.SelectedChangedEvent += handler;
                selector.SetSelected(null);
                Assert.True(changed.WaitOne(5000));
                changed.Reset();

                // As the main window does when it shows the selector.
                var popup = new SelectorControl();
                MachineSelector.Current.InitSelector(_f.Plant);
                popup.SetSelectorControl(MachineSelector.Current);
                Assert.True(changed.WaitOne(5000));
                selector.SelectedChangedEvent -= handler;

                IMachine m1 = Cell("Cell 1").Machines.Single();
                Assert.Same(m1, reported);
                Assert.Same(m1, selector.Selected);
                Assert.True(popup.Initialized);
                GridPanel grid = (GridPanel)MachineSelector.Current.SelectorControl.Controls[0];
                Assert.True(grid.Controls.Cast<MachineGUI>().Single(t => t.Machine == m1).Selected);
            }

            _f.Plant.Selector.HideMachineSelector(this);
            Assert.Null(shown);
            Assert.Null(shownFor);
        }

        [Fact]
        public void ElementsUnderAFolderOfUnknownTypeAttachToTheLevelAbove()
        {
            string root = TestHost.NewFolder("plant-unknown");
            Directory.CreateDirectory(Path.Combine(root, "Area", "Cell9"));
            File.WriteAllText(Path.Combine(root, "Area", "Element.xml"), "<Element Type=\"Area\" Name=\"Area\" Id=\"a\" />");
            File.WriteAllText(Path.Combine(root, "Area", "Cell9", "Element.xml"), "<Element Type=\"Cell\" Name=\"Cell 9\" Id=\"c9\" />");

            var info = new PlantStructureInfo((DRAVEVIO.Robotics.Paint.XML.XmlDocument)null, root);
            Assert.Equal("Cell 9", info.Cells.Single().Name);
            Assert.Equal("c9", info.Cells.Single().ID);

            // A new root gets a default cell written to disk.
            string fresh = Path.Combine(root, "New");
            var created = new PlantStructureInfo((DRAVEVIO.Robotics.Paint.XML.XmlDocument)null, fresh);
            Assert.Equal("Cell", created.Cells.Single().Name);
            Assert.True(File.Exists(Path.Combine(fresh, "Cell", "Element.xml")));
        }
    }
}
