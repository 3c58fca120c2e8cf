using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.CcEditor;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid.GUI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using Moq;
using Xunit;

namespace Plugins.Tests
{
    public partial class PluginTests
    {
        private static Assembly _wpfTypes;

        static PluginTests()
        {
            // IGUI names WPF's BitmapImage, which Mono lacks: an empty type lets a host GUI load.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                if (!e.Name.StartsWith("PresentationCore,")) return null;
                if (_wpfTypes == null)
                {
                    var ab = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(e.Name), AssemblyBuilderAccess.Run);
                    ab.DefineDynamicModule("PresentationCore").DefineType("System.Windows.Media.Imaging.BitmapImage", TypeAttributes.Public).CreateType();
                    _wpfTypes = ab;
                }
                return _wpfTypes;
            };
            var host = new Mock<IRobView>();
            host.Setup(h => h.GUI).Returns(new Mock<IGUI>().Object);
            host.Setup(h => h.Plugins).Returns(new Mock<IPlugins>().Object);
            RobView.API = host.Object;
        }

        /// <summary>A replica file whose content lives in memory; writes replace it.</summary>
        private static Mock<IFile> MemoryFile(string path, string content, Action<string> written = null)
        {
            var file = new Mock<IFile>();
            string text = content;
            file.Setup(f => f.Name).Returns(Path.GetFileName(path));
            file.Setup(f => f.Path).Returns(path);
            file.Setup(f => f.ReadToEnd()).Returns(() => text);
            file.Setup(f => f.GetReadStream()).Returns(() => new MemoryStream(Encoding.UTF8.GetBytes(text)));
            file.Setup(f => f.Write(It.IsAny<Stream>())).Callback<Stream>(s => { text = new StreamReader(s).ReadToEnd(); written?.Invoke(text); });
            file.Setup(f => f.GetWriteStream()).Returns(() => new WriteBack(t => { text = t; written?.Invoke(t); }));
            return file;
        }

        private class WriteBack : MemoryStream
        {
            private readonly Action<string> _done;
            public WriteBack(Action<string> done) { _done = done; }
            protected override void Dispose(bool disposing)
            {
                if (disposing) _done(Encoding.UTF8.GetString(ToArray()));
                base.Dispose(disposing);
            }
        }

        [Fact]
        public void LoaderFindsEachPluginByItsAttribute()
        {
            // PluginLoader registers a type carrying exactly one PluginInfo (ControlInfo for controls).
            foreach (Type plugin in new[] { typeof(CcEditorForm), typeof(DRAVEVIO.Robotics.Paint.RobView.Plugin.ProgramEditor.ProgramEditor),
                typeof(Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.AlarmCenterPluginForm), typeof(BrushEditor), typeof(DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid.RfidTrackForm) })
            {
                // The base chain is walked by hand: the WPF plug-ins' field types cannot load under Mono.
                Type type = plugin;
                while (type != null && type != typeof(PluginBase)) type = type.BaseType;
                Assert.True(type != null, plugin.Name);
                Assert.Single(plugin.GetCustomAttributes(typeof(PluginInfo), true));
            }
            Assert.Single(typeof(ProductionLogControl.ProductionControl).GetCustomAttributes(typeof(ControlInfo), true));
        }

        [Fact]
        public void BrushTableLoadsEditsAndSavesThroughTheReplicaFile()
        {
            string saved = null;
            var file = MemoryFile("A1Brush/Table3.bt", "100,200.5,0,1\t#first\n300;400;10;20\n", t => saved = t);
            var table = new BrushTable(file.Object);

            Assert.Equal(3, table.Number);
            Assert.Equal(2, table.Brushes.Count);
            Assert.Equal(new[] { 100, 200.5, 0, 1 }, table.Brushes[0].Values);
            Assert.Equal("first", table.Brushes[0].Description);
            Assert.Equal(4, table.Channels);

            table.Brushes[1].Values = new double[] { 1.25, 2, 3, 4 };
            Assert.True(table.IsDirty);
            Assert.True(table.Save());
            Assert.False(table.IsDirty);
            Assert.Equal("100,200.5,0,1\t#first\r\n1.25,2,3,4\r\n".Replace("\r\n", Environment.NewLine), saved);
        }

        [Fact]
        public void BrushEditorOpensAsTheLoaderCreatesIt()
        {
            Mock.Get(RobView.API).Setup(h => h.UAS).Returns(new Mock<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS.IUAS>().Object);
            using (var editor = (BrushEditor)Activator.CreateInstance(typeof(BrushEditor)))
            {
                Assert.NotEqual(IntPtr.Zero, editor.Handle);
                Assert.NotNull(((System.Windows.Forms.PictureBox)editor.Controls.Find("picMappingUsed", true)[0]).Image);
            }
        }

        [Fact]
        public void BrushGridPastesACopiedRowOverThatRowOnly()
        {
            using (var form = new System.Windows.Forms.Form())
            {
                var grid = new GridView { AllowUserToAddRows = false };
                form.Controls.Add(grid);
                grid.Columns.Add("Ch1", "Ch1");
                grid.Columns.Add("Ch2", "Ch2");
                grid.Rows.Add("1", "2");
                grid.Rows.Add("3", "4");
                form.Show();
                grid.CurrentCell = grid[0, 0];

                // A row copied from a spreadsheet ends with a line break; the row below keeps its values.
                System.Windows.Forms.Clipboard.SetText("7\t8\r\n");
                grid.ContextMenuStrip.Items.OfType<System.Windows.Forms.ToolStripMenuItem>().Single(i => i.Text.StartsWith("Paste")).PerformClick();
                Assert.Equal(new object[] { "7", "8", "3", "4" }, new[] { grid[0, 0].Value, grid[1, 0].Value, grid[0, 1].Value, grid[1, 1].Value });
            }
        }

        [Fact]
        public void BrushTableWithoutBrushLinesFailsToLoad()
        {
            var table = new BrushTable(MemoryFile("A1Brush/Table1.bt", "\n").Object);
            Assert.False(table.Load());
        }

        private const string RfidModule =
            "MODULE RfidArticles\n  PERS string RFID_ARTICLES{3} := [\"0012A\",\"0034B\",\"0056C\"];\n" +
            "  PROC main()\n  ENDPROC\nENDMODULE\n";

        [Fact]
        public void RobotRfidConfigReadsAndWritesTheArticleNumbers()
        {
            string saved = null;
            var vm = new RobotRfidConfigVm(new Mock<IController>().Object, MemoryFile("HOME/rfid.mod", RfidModule, t => saved = t).Object);

            Assert.Equal("3HS0018-10", vm.BellCup);
            Assert.Equal("3HS0052-11", vm.Hub);
            Assert.Equal("3HS0086-12", vm.SaNozzle);

            vm.Hub = "3HS0053-01";
            Assert.True(vm.SaveToFile());
            Assert.Contains("RFID_ARTICLES{3} := [\"0012A\", \"00351\", \"0056C\"];", saved);
            Assert.EndsWith("PROC main()\n  ENDPROC\nENDMODULE\n", saved);
        }

        [Fact]
        public void RobotRfidConfigThatCannotBeSavedTellsTheOperator()
        {
            var vm = new RobotRfidConfigVm(new Mock<IController>().Object, MemoryFile("HOME/rfid.mod", RfidModule).Object);
            vm.Hub = "3HS0053";
            IRobView previous = RobView.API;
            var host = new WindowHost(previous);
            RobView.API = host;
            try
            {
                Assert.False(vm.SaveToFile());
            }
            finally
            {
                RobView.API = previous;
            }
            Assert.Equal(new[] { "Error Failed to save file - HOME/rfid.mod" }, host.OperatorMessages);
        }

        [Fact]
        public void RfidExportWritesAWorkbook()
        {
            var table = new DataTable("RFID Data");
            table.Columns.Add("RobotSerial");
            table.Columns.Add("Count", typeof(int));
            table.Rows.Add("R-1", 3);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            try
            {
                Assert.True(DRAVEVIO.Robotics.Paint.RobView.Plugin.CreateExcelFile.CreateExcelDocument(table, path));
                using (var doc = SpreadsheetDocument.Open(path, false))
                {
                    Assert.Equal("RFID Data", doc.WorkbookPart.Workbook.Descendants<Sheet>().Single().Name.Value);
                    var rows = doc.WorkbookPart.WorksheetParts.Single().Worksheet.Descendants<Row>().ToList();
                    Assert.Equal(new[] { "RobotSerial", "Count" }, rows[0].Elements<Cell>().Select(c => c.InnerText));
                    Assert.Equal(new[] { "R-1", "3" }, rows[1].Elements<Cell>().Select(c => c.InnerText));
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void CcEditorSavesToAnExistingOrNewModuleInMcData()
        {
            var existing = MemoryFile("mcdata/CcSeq.mod", "MODULE CcSeq\nENDMODULE\n");
            var replica = new Mock<IReplica>();
            replica.Setup(r => r.GetFiles("mcdata", "*.mod")).Returns(new List<IFile> { existing.Object });
            var controller = new Mock<IController>();
            controller.Setup(c => c.Replica).Returns(replica.Object);
            var machine = new Mock<IMachine>();
            machine.Setup(m => m.Controller).Returns(controller.Object);

            using (var dialog = new SaveAsToMcDataDialog())
            {
                dialog.Databind(machine.Object, "ccseq.MOD");
                Assert.Same(existing.Object, dialog.File);

                dialog.Databind(machine.Object, "NewSeq");
                Assert.Null(dialog.File);
                Assert.Equal("mcdata/NewSeq.mod", dialog.FilenameFullPath);
            }
        }
    }
}
