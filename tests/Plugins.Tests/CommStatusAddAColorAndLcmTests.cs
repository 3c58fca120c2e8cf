using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor.Process;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.CommStatus.IciTopology.dot;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Data;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.GUI;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using Moq;
using Xunit;

namespace Plugins.Tests
{
    public partial class PluginTests
    {
        [Fact]
        public void LoaderFindsTheCbsCommStatusAddAColorLcmAndProductionDataPlugins()
        {
            foreach (Type plugin in new[] { typeof(DRAVEVIO.Robotics.Paint.RobView.Plugin.CBS.CBS),
                typeof(DRAVEVIO.Robotics.Paint.RobView.Plugin.CommStatus.CommStatus),
                typeof(DRAVEVIO.Robotics.Paint.RobView.Plugin.CommStatus.IciTopology.IciTopologyForm), typeof(AddAColorForm),
                typeof(DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.LcmLoggerPlugin), typeof(DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.LcmGuiPluginForm),
                typeof(ProductionDataForm) })
            {
                Type type = plugin;
                while (type != null && type != typeof(PluginBase)) type = type.BaseType;
                Assert.True(type != null, plugin.Name);
                Assert.Single(plugin.GetCustomAttributes(typeof(PluginInfo), true));
            }
        }

        private const string ProdLog =
            "2019-05-03 10:15:00[A1BTNdx:3, C1MtNdx:12, Pg(7):Seg1, StTm:10:14:00, CyTm:55.2, A1MU:120]\n" +
            "2019-05-03 10:20:00[A1BTNdx:4, C1MtNdx:5, Pg(2):Seg2, StTm:10:19:00, CyTm:48.0, A1MU:80]\n";

        [Fact]
        public void ProductionLogFilesMergeIntoOneSortableSet()
        {
            // The form parses every prodlog file of the controller's folder and merges them.
            var data = new ProductionData();
            ProductionData.Merge(data, ProductionDataParser.ReadLogFile(new MemoryStream(Encoding.UTF8.GetBytes(ProdLog))));
            ProductionData.Merge(data, ProductionDataParser.ReadLogFile(new MemoryStream(Encoding.UTF8.GetBytes(ProdLog.Split('\n')[0]))));

            Assert.Equal(3, data.Count);
            var first = data[0];
            Assert.Equal(new DateTime(2019, 5, 3, 10, 15, 0), first.Date);
            Assert.Equal(new[] { "7", "Seg1", "3", "12", "10:14:00", "55.2", "120" },
                new[] { first.ProgramIndex, first.ProgramSegments, first.BrushTableIndex, first.MaterialIndex, first.StartTime, first.CycleTime, first.MaterialUsage });
            Assert.Equal(new[] { "2", "7" }, data.DistinctPrograms);

            // The log view sorts the set itself and then rebinds it.
            data.OrderByDescending(x => x.MaterialIndex);
            Assert.Equal(new[] { "5", "12", "12" }, data.Select(x => x.MaterialIndex));
        }

        private class AliasMap : Dictionary<int, string>, IMapping
        {
            public event MappingChangedDelegate MappingChanged;
            public string Type => "Material";
            public bool Saved;
            public void Save() { Saved = true; MappingChanged?.Invoke(this); }
        }

        private class Material : IMaterial
        {
            public int Index { get; set; }
            public string Alias { get; set; }
            public int CompareTo(object obj) => Index.CompareTo(((IMaterial)obj).Index);
        }

        [Fact]
        public void AddAColorTableShowsAndSavesTheValveMappingOfTheController()
        {
            string saved = null;
            var replica = new Mock<IReplica>();
            replica.Setup(r => r.FileExists(It.IsAny<string>())).Returns<string>(p => p.EndsWith("c1valve.ndx"));
            replica.Setup(r => r.GetFile(It.IsAny<string>())).Returns<string>(p => MemoryFile(p, "1,3\n2,4\n").Object);
            replica.Setup(r => r.Save(It.IsAny<string>(), It.IsAny<Stream>()))
                .Callback<string, Stream>((p, s) => saved = Path.GetFileName(p) + ":" + new StreamReader(s).ReadToEnd());
            var controller = new Mock<IController>();
            controller.Setup(c => c.Replica).Returns(replica.Object);
            var machine = new Mock<IMachine>();
            machine.Setup(m => m.Controller).Returns(controller.Object);

            var cavity = new Mock<ICavity>();
            cavity.Setup(c => c.Index).Returns(1);
            cavity.Setup(c => c.Name).Returns("C1");
            var materialChange = new Mock<IMaterialChange>();
            materialChange.Setup(m => m.Cavities).Returns(new List<ICavity> { cavity.Object });
            var materials = new Mock<IMaterials>();
            materials.Setup(m => m.GetEnumerator()).Returns(() => new IMaterial[] { new Material { Index = 1, Alias = "Red" }, new Material { Index = 2, Alias = "Blue" } }.GetEnumerator());
            var aliases = new AliasMap { { 1, "Red" }, { 2, "Blue" } };
            var aliasMapping = new Mock<IAliasMapping>();
            aliasMapping.Setup(a => a["Material"]).Returns(aliases);
            var paint = new Mock<IPaint>();
            paint.Setup(p => p.MaterialChange).Returns(materialChange.Object);
            paint.Setup(p => p.Materials).Returns(materials.Object);
            paint.Setup(p => p.AliasMapping).Returns(aliasMapping.Object);

            // The form builds the table from the mapping files of the selected machine ...
            var mappingFiles = new MappingFiles(machine.Object);
            var table = AddAColorTableFactory.CreateAddAColorTable(mappingFiles, paint.Object, out int columns);
            Assert.Equal(1, columns);
            string valveColumn = AddAColorTableFactory.GetColumnName(cavity.Object, CavityMaterialMapType.ValveMapping);
            Assert.Equal(new object[] { 3, 4 }, table.Rows.Cast<System.Data.DataRow>().Select(r => r[valveColumn]));

            // ... and Save writes the edited mapping back to the controller and renames the alias.
            table.Rows[0][valveColumn] = 5;
            table.Rows[1][AddAColorTableFactory.MATERIAL_NAME] = "Green";
            AddAColorTableFactory.SaveAddAColorTable(mappingFiles, table, paint.Object);
            Assert.Equal("c1valve.ndx:1,5" + Environment.NewLine + "2,4" + Environment.NewLine, saved);
            Assert.Equal("Green", aliases[2]);
            Assert.True(aliases.Saved);
        }

        [Fact]
        public void UnchangedAddAColorTableWritesNoMappingFile()
        {
            var replica = new Mock<IReplica>(MockBehavior.Loose);
            replica.Setup(r => r.FileExists(It.IsAny<string>())).Returns(true);
            replica.Setup(r => r.GetFile(It.IsAny<string>())).Returns<string>(p => MemoryFile(p, "1,1\n").Object);
            var controller = new Mock<IController>();
            controller.Setup(c => c.Replica).Returns(replica.Object);
            var machine = new Mock<IMachine>();
            machine.Setup(m => m.Controller).Returns(controller.Object);
            var mappingFiles = new MappingFiles(machine.Object);
            var cavity = new Mock<ICavity>().Object;

            var file = mappingFiles.GetFile(cavity, CavityMaterialMapType.CleanByColor);
            file.SetValue(1, 1);
            Assert.False(mappingFiles.HaveChanges());
            mappingFiles.SaveAll();
            replica.Verify(r => r.Save(It.IsAny<string>(), It.IsAny<Stream>()), Times.Never());
        }

        private static Mock<INode> Node(string address, NodeState state, params IPort[] ports)
        {
            var node = new Mock<INode>();
            node.Setup(n => n.Address).Returns(address);
            node.Setup(n => n.FullAddressPath).Returns("/" + address);
            node.Setup(n => n.State).Returns(state);
            node.Setup(n => n.Ports).Returns(ports);
            return node;
        }

        [Fact]
        public void IciTopologyGraphColoursEachNodeByItsState()
        {
            var child = Node("pump", NodeState.ErrorInConfig);
            var twin = Node("valve", NodeState.Duplicated);
            var port = new Mock<IPort>();
            port.Setup(p => p.Name).Returns("p1");
            port.Setup(p => p.Nodes).Returns(new[] { child.Object, twin.Object });
            var main = Node("main", NodeState.Online, port.Object);
            port.Setup(p => p.HostNode).Returns(main.Object);
            var ips = new Mock<IIPS>();
            ips.Setup(i => i.Node).Returns(main.Object);
            var machine = new Mock<IMachine>();
            machine.Setup(m => m.IPS).Returns(ips.Object);

            var dot = new DotStructure(machine.Object);
            Assert.True(dot.CanRun());
            string graph = dot.MakeDot();

            Assert.Contains("\"/main\"[label=\"main \",shape=box, color=green]", graph);
            Assert.Contains("\"/main\"->\"/main/p1\"[label=\"p1\",dir=forward]", graph);
            Assert.Contains("\"/pump\"[label=\"pump \",shape=box, color=red]", graph);
            Assert.Contains("\"/valve\"[label=\"valve \",shape=box, color=yellow]", graph);
            Assert.False(new DotStructure(new Mock<IMachine>().Object).CanRun());
        }

        [Fact]
        public void LcmItemShowsItsTotalAndAlarmAgainstTheLimit()
        {
            var robot = new Robot { Name = "R1", IpsName = "IPS1", SampleCounter = 7 };
            var valve = new LcmItemMetadata { Robot = robot, Mode = "cycle", Variant = "accu", Limit = 1000, NodeName = "n1", LcmDeviceName = "valve" };
            valve.Current = new LcmItemHistory { Value = 1500 };
            var vm = new LcmDeviceVm(valve);
            Assert.Equal("1,500 counts", vm.Total);
            Assert.True(vm.IsAlarm);
            Assert.Equal(150, vm.PercentageUsed);
            Assert.Equal("n1/valve", vm.DeviceName);

            // A "min" item alarms below its limit; a time item shows days and hours.
            var pressure = new LcmItemMetadata { Robot = robot, Mode = "time", Variant = "min", Limit = 100 };
            pressure.Current = new LcmItemHistory { Value = TimeSpan.FromHours(50).TotalSeconds };
            var pvm = new LcmDeviceVm(pressure);
            Assert.Equal("2 days 2 h", pvm.Total);
            Assert.False(pvm.IsAlarm);
            Assert.Equal("0", new LcmDeviceVm(new LcmItemMetadata { Robot = robot }).Total);
        }

        [Fact]
        public void LcmMeanOfANewItemIsTheControllersMean()
        {
            // The logger's first sample of a new "mean" item: the IPS has averaged 20 since its
            // start an hour ago, so the stored mean is 20.
            DateTime startup = DateTime.Now.AddHours(-1);
            var item = new LcmItemMetadata { Mode = "mean", Current = new LcmItemHistory { Created = startup, StartupTime = startup } };
            foreach (string step in new[] { "SetStartupValue", "UpdateTotalValue" })
            {
                typeof(DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.LcmLoggerPlugin).GetMethod(step, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                    .Invoke(null, new object[] { item, 20.0 });
            }
            Assert.Equal(20, item.Current.Value, 3);
        }
    }
}
