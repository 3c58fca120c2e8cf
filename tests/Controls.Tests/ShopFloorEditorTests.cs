using System.IO;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands;
using Microsoft.Xna.Framework;
using Xunit;
using SfeScene = DRAVEVIO.Robotics.Paint.RobView.SFE_Scene.Scene;

namespace Controls.Tests
{
    /// <summary>The shop floor editor's model: a RAPID module in the scene, a target edited through commands, the module written back.</summary>
    public class ShopFloorEditorTests
    {
        const string Module =
            "MODULE sfe1\r\n" +
            "   CONST robtarget p1 := [[100,0,0],[1,0,0,0],[0,0,0,0],[9E9,9E9,9E9,9E9,9E9,9E9]];\r\n" +
            "   CONST robtarget p2 := [[300,0,0],[1,0,0,0],[0,0,0,0],[9E9,9E9,9E9,9E9,9E9,9E9]];\r\n" +
            "   PROC path1()\r\n" +
            "      MoveL p1, v800, z10, tGun;\r\n" +
            "      SetBrush 3 \\X:=150;\r\n" +
            "      PaintL p2, v500, fine, tGun;\r\n" +
            "      MoveL pMissing, v800, z10, tGun;\r\n" +
            "   ENDPROC\r\n" +
            "ENDMODULE";

        static string WriteModule(string name, string text = Module)
        {
            string file = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sfe-tests")).FullName, name);
            File.WriteAllText(file, text);
            return file;
        }

        [Fact]
        public void TargetMovedInTheEditorIsWrittenBackToTheModuleAndCanBeUndone()
        {
            string file = WriteModule("sfe1.mod");
            var document = new Document();
            Assert.True(document.Load(file));
            using (var scene = new SfeScene())
            {
                var controller = new DrawableController(scene);
                int updates = 0;
                controller.ModelUpdated += (s, e) => updates++;
                RapidProgram program = controller.AddRapidProgram(document);

                // Two named targets make the path; the unknown one is left out. The brush event
                // lies where the segment p1->p2 crosses the plane X=150.
                Assert.Equal(new[] { "p1", "p2" }, program.GetRobTargets().Select(t => t.Name));
                BrushEventComponent brush = program.GetDrawableBrushComponents().Single();
                Assert.Equal(3, brush.Number);
                Assert.Equal(new Vector3(150, 0, 0), brush.Position);

                RobTarget p2 = program.GetRobTargets().Last();
                program.SelectRobTarget(p2);
                Assert.True(controller.Execute(new EditTargetPositionCommand(p2, program, new Vector3(400, 50, 0))));

                Assert.Contains("p2 := [[400,50,0]", document.Text);
                Assert.Equal(new Vector3(400, 50, 0), program.SelectedRobTargets.Single().Position);
                Assert.Equal("p2", program.SelectedRobTargets.Single().Name);
                Assert.Same(program.GetRobTargets().First(), program.GetRobtargetBefore(program.SelectedRobTargets.Single()));
                Assert.Null(program.GetRobtargetAfter(program.SelectedRobTargets.Single()));

                string saved = Path.Combine(Path.GetDirectoryName(file), "sfe1-saved.mod");
                Assert.True(document.Save(saved));
                Assert.Contains("[[400,50,0]", File.ReadAllText(saved));

                Assert.True(controller.Undo());
                Assert.Contains("p2 := [[300,0,0]", document.Text);
                Assert.Equal(new Vector3(300, 0, 0), program.GetRobTargets().Last().Position);
                Assert.True(controller.Redo());
                Assert.Contains("p2 := [[400,50,0]", document.Text);
                Assert.False(controller.CanRedo);
                Assert.True(updates >= 4);
            }
        }

        [Fact]
        public void AMoveThatPreparesABeadIsAMoveWithItsBeadAndDispenseArguments()
        {
            string file = WriteModule("sfe3.mod", "MODULE sfe3\r\n   PERS beaddata bd1 := [\"b\",10,20];\r\n   PROC a()\r\n" +
                "      MoveLPrepareBeadD1 [[100,0,0],[1,0,0,0],[0,0,0,0],[9E9,9E9,9E9,9E9,9E9,9E9]], v100, z10, tGun \\Bead:=bd1 \\PrePressure:=2;\r\n   ENDPROC\r\nENDMODULE");
            var document = new Document();
            Assert.True(document.Load(file));
            using (var scene = new SfeScene())
            {
                MoveInstruction move = new DrawableController(scene).AddRapidProgram(document).GetMoveInstructions().Single();
                Assert.Equal("bd1", move.BeadData.Name);
                Assert.Equal("2", move.PrePressure);
                Assert.Equal("v100", move.TcpSpeed);
            }
        }

        [Fact]
        public void ATargetsSelectionSphereIsDrawnTranslucentInTheScene()
        {
            var document = new Document();
            Assert.True(document.Load(WriteModule("sfe1.mod")));
            using (var scene = new SfeScene())
            {
                scene.CreateControl();
                RobTarget p1 = RobTarget.Create("p1", RapidFacade.GetModuleVariable(document, "p1").Value, "v1", "z1",
                    System.Globalization.CultureInfo.InvariantCulture.NumberFormat, null, scene);
                new RobTargetSelectionComponent(scene, p1, null).Draw();
                // Only a translucent draw switches the device to alpha blending.
                Assert.Same(Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend, scene.GraphicsDevice.BlendState);
            }
        }

        [Fact]
        public void CommandsThatChangeNothingAreNotUndoable()
        {
            var document = new Document();
            Assert.True(document.Load(WriteModule("sfe2.mod")));
            using (var scene = new SfeScene())
            {
                var controller = new DrawableController(scene);
                RapidProgram program = controller.AddRapidProgram(document);
                // A target whose name the module does not declare has no text to edit.
                RobTarget unknown = RobTarget.Create("pNone", RapidFacade.GetModuleVariable(document, "p1").Value, "v1", "z1",
                    System.Globalization.CultureInfo.InvariantCulture.NumberFormat, null, scene);
                Assert.False(controller.Execute(new EditTargetPositionCommand(unknown, program, Vector3.Zero)));
                Assert.False(controller.CanUndo);
                Assert.False(controller.Undo());
            }
        }
    }
}
