using System;
using System.IO;
using DRAVEVIO.Robotics.Paint.RobView.DrawableComponents;
using DRAVEVIO.Robotics.Paint.RobView.Scene;
using Microsoft.Xna.Framework;
using Xunit;

namespace Controls.Tests
{
    /// <summary>The 3D scene model without a renderer: RAPID paths from a module, camera and trackball.</summary>
    public class SceneTests
    {
        const string Module =
            "MODULE m10\r\n" +
            "   CONST robtarget p1 := [[100,200,300],[1,0,0,0],[0,0,0,0],[9E9,9E9,9E9,9E9,9E9,9E9]];\r\n" +
            "   CONST robtarget p2 := [[500,600,700],[1,0,0,0],[0,0,0,0],[9E9,9E9,9E9,9E9,9E9,9E9]];\r\n" +
            "   PROC m10()\r\n" +
            "      MoveL p1, v800, z10, tGun;\r\n" +
            "      SetBrush 3 \\X:=150;\r\n" +
            "      PaintL p2, v500, fine, tGun;\r\n" +
            "      MoveL pMissing, v800, z10, tGun;\r\n" +
            "   ENDPROC\r\n" +
            "ENDMODULE";

        [Fact]
        public void ProgramPathsOfAModuleAreMeasuredAndDrawnInTheScene()
        {
            string file = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ctl2-scene")).FullName, "m10.mod");
            File.WriteAllText(file, Module);
            using (var scene = new Scene { Size = new System.Drawing.Size(400, 300) })
            {
                scene.CreateControl();
                var program = new RapidProgram(scene) { Visible = true };
                int changes = 0;
                program.ModuleChanged += () => changes++;
                scene.AddDrawableComponent(program);

                program.Load(file);

                // Both targets span the path (the unknown named target is left out); its centre
                // becomes the program centre.
                Assert.Equal(1, changes);
                Assert.Equal(file, program.CurrentModuleFileName);
                Assert.Equal(new Vector3(400, 400, 400), program.ProgramDiameter);
                Assert.Equal(new Vector3(300, 400, 500), program.ProgramCenter);
                scene.Center = program.ProgramCenter;
                scene.DistanceFromCenter = 2000;
                scene.Refresh();

                program.Unload();
                Assert.Equal(2, changes);
                Assert.Null(program.CurrentModuleFileName);
            }
        }

        [Fact]
        public void TrackballDragRotatesTheViewAndResetRestoresIt()
        {
            var trackball = new Trackball();
            trackball.SetCameraView(CameraView.Top);
            trackball.SetSize(new System.Drawing.Rectangle(0, 0, 200, 200));
            Assert.Equal(Matrix.Identity, trackball.GetViewMatrix());

            // A drag from the centre to the right turns the Top view about the screen's Y axis.
            trackball.Begin(100, 100);
            trackball.Update(110, 100);
            Vector3 x = Vector3.Transform(Vector3.UnitX, trackball.GetViewMatrix());
            Assert.True(x.Z < -0.1f && x.X > 0.9f, x.ToString());
            Assert.Equal(0f, x.Y, 3);
            Assert.Equal(1f, x.Length(), 3);

            // A second drag starts from the rotation reached, so drags add up.
            trackball.Begin(100, 100);
            trackball.Update(110, 100);
            Assert.True(Vector3.Transform(Vector3.UnitX, trackball.GetViewMatrix()).Z < x.Z);

            trackball.Reset();
            Assert.Equal(Matrix.Identity, trackball.GetViewMatrix());
        }

        [Fact]
        public void AVerticalDragInASceneOffTheScreenCornerTurnsTheViewAsOnItsClientArea()
        {
            using (var form = new System.Windows.Forms.Form { StartPosition = System.Windows.Forms.FormStartPosition.Manual, Location = new System.Drawing.Point(120, 160) })
            using (var scene = new Scene { Location = new System.Drawing.Point(30, 40) })
            {
                form.Controls.Add(scene);
                form.Show();
                scene.Size = new System.Drawing.Size(240, 200);
                var reference = new Trackball();
                reference.SetSize(new System.Drawing.Rectangle(0, 0, 240, 200));

                // The scene's trackball reads the mouse in client coordinates: a drag up from the
                // centre turns the view as it does on a trackball over the client area alone.
                foreach (var trackball in new[] { scene.TrackBall, reference })
                {
                    trackball.SetCameraView(CameraView.Top);
                    trackball.Begin(120, 100);
                    trackball.Update(120, 60);
                }
                Assert.Equal(reference.GetViewMatrix(), scene.TrackBall.GetViewMatrix());
            }
        }

        [Fact]
        public void AFileThatCannotBeReadLeavesTheProgramAsItWas()
        {
            using (var scene = new Scene())
            {
                scene.CreateControl();
                var program = new RapidProgram(scene);
                int changes = 0;
                program.ModuleChanged += () => changes++;
                program.Load(Path.Combine(Path.GetTempPath(), "ctl2-no-such-module.mod"));
                Assert.Equal(0, changes);
                Assert.Null(program.CurrentModuleFileName);
            }
        }
    }
}
