using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands;
using Microsoft.Xna.Framework;
using Xunit;
using SfeScene = DRAVEVIO.Robotics.Paint.RobView.SFE_Scene.Scene;

namespace Controls.Tests
{
    /// <summary>The shop floor editor's commands on named targets (declared robtarget data), undone and redone.</summary>
    public class NamedTargetCommandTests : IDisposable
    {
        const string Module =
            "MODULE sfe20\r\n" +
            "   CONST robtarget p1 := [[100,0,0],[1,0,0,0],[0,0,0,0],[9E9,9E9,9E9,9E9,9E9,9E9]];\r\n" +
            "   CONST robtarget p2 := [[300,0,0],[1,0,0,0],[0,0,0,0],[9E9,9E9,9E9,9E9,9E9,9E9]];\r\n" +
            "   PROC path1()\r\n" +
            "      MoveL p1, v800, z10, tGun;\r\n" +
            "      PaintL p2, v500, fine, tGun;\r\n" +
            "      MoveL pMissing, v800, z10, tGun;\r\n" +
            "      MoveL p2, v800, z10, tGun;\r\n" +
            "   ENDPROC\r\n" +
            "ENDMODULE";

        readonly Document document = new Document();
        readonly SfeScene scene = new SfeScene();
        readonly DrawableController controller;
        readonly RapidProgram program;

        public NamedTargetCommandTests()
        {
            Load(document, Module);
            controller = new DrawableController(scene);
            program = controller.AddRapidProgram(document);
        }

        static void Load(Document document, string module)
        {
            string file = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sfe-tests")).FullName, "sfe20-" + Guid.NewGuid() + ".mod");
            File.WriteAllText(file, module);
            Assert.True(document.Load(file));
        }

        public void Dispose()
        {
            scene.Dispose();
        }

        RobTarget Target(int index)
        {
            return program.GetRobTargets().ElementAt(index);
        }

        [Fact]
        public void SpeedAndZoneOfANamedTargetAreEditedUndoneAndRedone()
        {
            Assert.True(controller.Execute(new EditSpeedCommand(Target(1), program, "v1000")));
            Assert.True(controller.Execute(new EditZoneCommand(Target(1), program, "z50")));
            Assert.Contains("PaintL p2, v1000, z50, tGun;", document.Text);
            Assert.Equal("z50", Target(1).Zone);

            Assert.True(controller.Undo());
            Assert.True(controller.Undo());
            Assert.Contains("PaintL p2, v500, fine, tGun;", document.Text);
            Assert.True(controller.Redo());
            Assert.True(controller.Redo());
            Assert.Contains("PaintL p2, v1000, z50, tGun;", document.Text);
            Assert.Equal("v1000", Target(1).TCPSpeed);
        }

        [Fact]
        public void TargetInsertedBeforeANamedOneGetsItsOwnDeclarationAndMove()
        {
            program.SelectRobTarget(Target(1));
            string original = document.Text;
            Assert.True(controller.Execute(new InsertRobTargetCommand(Target(1), program, new Vector3(200, 50, 0), true)));
            Assert.Equal(new[] { "p1", "p2_1", "p2", "p2" }, program.GetRobTargets().Select(t => t.Name));
            Assert.Equal(new Vector3(200, 50, 0), Target(1).Position);
            Assert.Equal("v500", Target(1).TCPSpeed);
            string inserted = document.Text;

            Assert.True(controller.Undo());
            Assert.Equal(original, document.Text);
            Assert.True(controller.Redo());
            Assert.Equal(inserted, document.Text);
            Assert.Equal(4, program.GetRobTargets().Count());
        }

        [Fact]
        public void TargetInsertedWithNothingOrAnotherTargetSelectedIsTheGivenOnesCopy()
        {
            string original = document.Text;
            Assert.True(controller.Execute(new InsertRobTargetCommand(Target(1), program, new Vector3(200, 50, 0), false)));
            Assert.Equal(new[] { "p1", "p2", "p2_1", "p2" }, program.GetRobTargets().Select(t => t.Name));
            Assert.True(controller.Undo());
            Assert.Equal(original, document.Text);

            // p1 selected, p2 copied: the command renames its own target, not the selected one.
            RobTarget selected = Target(0), given = Target(1);
            program.SelectRobTarget(selected);
            Assert.True(controller.Execute(new InsertRobTargetCommand(given, program, new Vector3(200, 50, 0), true)));
            Assert.Equal("p1", selected.Name);
            Assert.Equal("p2_1", given.Name);
        }

        [Fact]
        public void RenameChangesTheGivenTargetEverywhereAndRedoRenamesItAgain()
        {
            // p1 is selected, p2 is renamed; the routine also moves to an undeclared target.
            program.SelectRobTarget(Target(0));
            Assert.True(controller.Execute(new RenameRobTargetCommand(Target(1), program, "pEnd")));
            Assert.Equal(new[] { "p1", "pEnd", "pEnd" }, program.GetRobTargets().Select(t => t.Name));
            Assert.Contains("robtarget pEnd :=", document.Text);
            Assert.DoesNotContain("p2", document.Text);

            Assert.True(controller.Undo());
            Assert.Equal(new[] { "p1", "p2", "p2" }, program.GetRobTargets().Select(t => t.Name));
            Assert.True(controller.Redo());
            Assert.Equal(new[] { "p1", "pEnd", "pEnd" }, program.GetRobTargets().Select(t => t.Name));
            Assert.DoesNotContain("p2", document.Text);
        }

        [Fact]
        public void ATargetWhoseRenameIsUndoneCanBeRenamedAgain()
        {
            // The move view keeps the target it renamed and renames it again from there.
            RobTarget target = Target(1);
            Assert.True(controller.Execute(new RenameRobTargetCommand(target, program, "pEnd")));
            Assert.True(controller.Undo());
            Assert.True(controller.Execute(new RenameRobTargetCommand(target, program, "pLast")));
            Assert.Contains("robtarget pLast :=", document.Text);
        }

        [Fact]
        public void TargetEditsWriteDecimalPointsWhateverTheCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.True(controller.Execute(new EditTargetPositionCommand(Target(0), program, new Vector3(10.456f, 0, -3.2f))));
                Assert.True(controller.Execute(new EditTargetOrientationCommand(Target(0), program, new Quaternion(0, 0.5f, 0, 0.866025f))));
                Assert.True(controller.Execute(new EditTargetExtAxCommand(Target(0), program, new RobTarget.ExtAxes(12.5f, 9E9f, 9E9f, 9E9f, 9E9f, 9E9f))));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.Contains("robtarget p1 := [[10.46,0,-3.2],[0.866025,0,0.5,0],[0,0,0,0],[12.500,9E+09,9E+09,9E+09,9E+09,9E+09]];", document.Text);
        }

        [Fact]
        public void DeletingANamedTargetLeavesTheNextDeclarationOnItsLine()
        {
            // p1 and p2 are declared on one line; only p1 goes.
            var joined = new Document();
            Load(joined, Module.Replace("]];\r\n   CONST", "]]; CONST"));
            RapidProgram joinedProgram = controller.AddRapidProgram(joined);
            string original = joined.Text;
            Assert.True(controller.Execute(new DeleteNamedRobtargetCommand(new List<RobTarget> { joinedProgram.GetRobTargets().First() }, joinedProgram)));
            Assert.DoesNotContain("robtarget p1", joined.Text);
            Assert.Contains(" CONST robtarget p2 := [[300,0,0],[1,0,0,0],[0,0,0,0],[9E9,9E9,9E9,9E9,9E9,9E9]];\r\n", joined.Text);
            Assert.True(controller.Undo());
            Assert.Equal(original, joined.Text);
        }

        [Fact]
        public void ARedoThatFindsNothingIsReportedAndNotUndoable()
        {
            Assert.True(controller.Execute(new RenameRobTargetCommand(Target(1), program, "pEnd")));
            Assert.True(controller.Undo());
            // The declaration is renamed in the text behind the editor's back.
            document.Replace(RapidFacade.GetModuleVariable(document, "p2").VarName.Range, "p3");
            Assert.False(controller.Redo());
            Assert.False(controller.CanUndo);
            Assert.Contains("robtarget p3 :=", document.Text);
        }
    }
}
