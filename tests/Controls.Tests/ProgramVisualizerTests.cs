using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.DrawableComponents;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.ProgramVisualizer;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using Microsoft.Xna.Framework;
using Moq;
using Xunit;

namespace Controls.Tests
{
    /// <summary>The Program Visualizer page (043) and its model mapping dialog.</summary>
    public class ProgramVisualizerTests
    {
        static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        [Fact]
        public void ProgramVisualizerShowsTheSelectedMachinesProgramOnItsMappedWorkpiece()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pv-" + Guid.NewGuid().ToString("N"))).FullName;
            string module = Path.Combine(dir, "tmp.mod");
            File.WriteAllText(module, "MODULE m10\r\n   CONST robtarget p1 := [[100,200,300],[1,0,0,0],[0,0,0,0],[9E9,9E9,9E9,9E9,9E9,9E9]];\r\n" +
                "   CONST robtarget p2 := [[500,600,700],[1,0,0,0],[0,0,0,0],[9E9,9E9,9E9,9E9,9E9,9E9]];\r\n" +
                "   PROC m10()\r\n      MoveL p1, v800, z10, tGun;\r\n      PaintL p2, v500, fine, tGun;\r\n   ENDPROC\r\nENDMODULE");
            var file = new Mock<IFile>();
            file.Setup(f => f.Name).Returns("m10.mod");
            file.Setup(f => f.CreateTempFile()).Returns(module);
            var program = new Mock<IModule>();
            program.Setup(m => m.File).Returns(file.Object);
            var paint = new Mock<IPaint>();
            paint.Setup(p => p.Modules).Returns(new List<IModule> { program.Object });
            var machine = new Mock<IMachine>();
            machine.Setup(m => m.GetProcess<IPaint>()).Returns(paint.Object);
            var selector = new Mock<IMachineSelector>();
            selector.Setup(s => s.Selected).Returns(machine.Object);
            var host = new Mock<IRobView> { DefaultValue = DefaultValue.Mock };
            host.Setup(h => h.DataPath).Returns(dir);
            host.Setup(h => h.PlantStructure.Selector.ShowMachineSelector(It.IsAny<object>())).Returns(selector.Object);
            IRobView previous = RobView.API;
            RobView.API = host.Object;
            try
            {
                Assert.Single(typeof(ProgramVisualizerForm).GetCustomAttributes(typeof(PluginInfo), true));
                using (var page = new ProgramVisualizerForm())
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(page.MappingPath));
                    new ModelMapping { Data = new List<ModelMappingData> { new ModelMappingData("M10.MOD", "WorkPieces\\Door", 0, 0, 0, 0, 0, 90, 1) } }.Serialize(page.MappingPath);
                    page.Show();
                    typeof(PluginBase).GetMethod("OnPluginInit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, null);
                    Application.DoEvents();
                    Assert.Same(program.Object, Assert.Single(page.cbPrograms.Items));

                    page.cbPrograms.SelectedIndex = 0;
                    Assert.Equal(module, page.Program.CurrentModuleFileName);
                    Assert.Equal(new Vector3(300, 400, 500), page.Program.ProgramCenter);
                    Assert.Equal(page.Program.ProgramCenter, page.Scene.Center);
                    // The module's mapping places the workpiece (no .xnb ships, so its model stays unloaded).
                    Assert.Equal(90f, Field<ModelData>(page.Workpiece, "_modelData").MappingData.RotZDegrees);
                }
            }
            finally
            {
                RobView.API = previous;
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ModelMappingDialogKeepsRobotAndToolTogetherAndSavesTheModelOfAModule()
        {
            string path = Path.Combine(Path.GetTempPath(), "mm-" + Guid.NewGuid().ToString("N") + ".xml");
            var mapping = new ModelMapping();
            IRobView previous = RobView.API;
            RobView.API = Mock.Of<IRobView>(h => h.TargetPath == Path.GetTempPath());
            using (var gui = new ModelMappingGUI(mapping, path))
            {
                RobView.API = previous;
                var tool = Field<ComboBox>(gui, "cbToolType");
                var robot = Field<ComboBox>(gui, "cbRobotType");
                // Only an IRB5500 takes another tool than the EMU 24K; any other robot forces it back.
                tool.SelectedItem = RobotTool.ToolType.RoboBell925;
                Assert.Equal(Robot.RobotType.IRB5500_ProArm_A_1300_1720, gui.RobotType);
                robot.SelectedItem = Robot.RobotType.IRB5500_35B_1300_1720;
                tool.SelectedItem = RobotTool.ToolType.SprayGun;
                Assert.Equal(Robot.RobotType.IRB5500_35B_1300_1720, gui.RobotType);
                robot.SelectedItem = Robot.RobotType.IRB5400_12_1200_1620;
                Assert.Equal(RobotTool.ToolType.EMU_24K, gui.ToolType);

                Field<DataGridView>(gui, "dataGridView1").Rows.Add("...", "door.mod", "...", "WorkPieces\\Door", 10, 20, 30, 0, 0, 90, 1);
                gui.GetType().GetMethod("btnSaveMapping_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gui, new object[] { null, EventArgs.Empty });
            }
            ModelMappingData data = ModelMapping.Deserialize(path).GetMappingDataFromFileName("/programs/DOOR.MOD");
            File.Delete(path);
            Assert.Equal("WorkPieces\\Door", data.AssetName);
            Assert.Equal(new[] { 10f, 20f, 30f, 90f }, new[] { data.TransXmm, data.TransYmm, data.TransZmm, data.RotZDegrees });
        }
    }
}
