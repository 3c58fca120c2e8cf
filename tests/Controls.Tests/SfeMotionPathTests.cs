using System.IO;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;
using Xunit;
using SfeScene = DRAVEVIO.Robotics.Paint.RobView.SFE_Scene.Scene;

namespace Controls.Tests
{
    public class SfeMotionPathTests
    {
        [Fact]
        public void EachRoutineIsOneMotionPathOfItsOwnTargets()
        {
            string file = Path.Combine(Path.GetTempPath(), "sfe-paths.mod");
            File.WriteAllText(file, "MODULE paths\r\n" +
                "   CONST robtarget p1 := [[100,0,0],[1,0,0,0],[0,0,0,0],[9E9,9E9,9E9,9E9,9E9,9E9]];\r\n" +
                "   CONST robtarget p2 := [[300,0,0],[1,0,0,0],[0,0,0,0],[9E9,9E9,9E9,9E9,9E9,9E9]];\r\n" +
                "   PROC a()\r\n      MoveL p1, v800, z10, tGun;\r\n      PaintL p2, v500, fine, tGun;\r\n   ENDPROC\r\n" +
                "   PROC b()\r\n      MoveL p2, v800, z10, tGun;\r\n   ENDPROC\r\nENDMODULE");
            var document = new Document();
            Assert.True(document.Load(file));
            using (var scene = new SfeScene())
            {
                RapidProgram program = new DrawableController(scene).AddRapidProgram(document);
                Assert.Equal(new[] { "a", "b" }, program.MotionPaths.Select(p => p.Name));
                Assert.Equal(new[] { "p1", "p2" }, program.MotionPaths[0].RobTargets.Select(t => t.Name));
                Assert.Equal(new[] { "p2" }, program.MotionPaths[1].RobTargets.Select(t => t.Name));
            }
        }
    }
}
