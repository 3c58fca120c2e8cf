/*
 * Draws a small orientation gizmo, made of three colored axis lines with labels, in a 100×100
 * corner viewport, turning it with the main camera. It borrows the scene's shared effect and
 * graphics viewport and replaces their settings for the gizmo. After drawing, it puts the
 * viewport, view and projection back and resets world to identity, so later drawing in the frame
 * uses the scene's own matrices.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_Scene
{
  public class CameraCoordinateSystemComponent : DrawableComponent
	{
	  private Camera _camera;
	  private Scene _scene;

	  /// <summary>
	  /// Line-list pairs: each axis runs from the origin to 1.2 along its axis, red for X, green
	  /// for Y and blue for Z.
	  /// </summary>
	  private readonly VertexPositionColor[] _axisLineVertices =
	  {
	    new VertexPositionColor(new Vector3(0, 0, 0), Color.Red),
	    new VertexPositionColor(new Vector3(1.2f, 0, 0), Color.Red),
	    new VertexPositionColor(new Vector3(0, 0, 0), Color.Green),
	    new VertexPositionColor(new Vector3(0, 1.2f, 0), Color.Green),
	    new VertexPositionColor(new Vector3(0, 0, 0), Color.Blue),
	    new VertexPositionColor(new Vector3(0, 0, 1.2f), Color.Blue)
	  };

	  public CameraCoordinateSystemComponent(Scene scene, Camera camera) : base(scene)
	  {
	    _camera = camera;
	    _scene = scene;

	    Name = "CameraCoordinateSystemComponent";
	  }

	  public override void Draw()
	  {
	    DrawAxis();
	  }

	  private void DrawAxis()
	  {
      Viewport oldViewport = _scene.GraphicsDevice.Viewport;
	    var defaultViewport = new Viewport();
	    defaultViewport.X = 0;
	    // Places the viewport at the bottom-left corner. The position is clamped to 0, so a scene
	    // under 100 pixels tall still gets a viewport at the top.
	    defaultViewport.Y = _scene.Height - 100;
	    if (defaultViewport.Y < 0)
	    {
	      defaultViewport.Y = 0;
	    }
	    defaultViewport.Width = 100;
	    defaultViewport.Height = 100;
	    defaultViewport.MinDepth = 0;
	    defaultViewport.MaxDepth = 1;
	    _scene.GraphicsDevice.Viewport = defaultViewport;

	    Vector3 unNeededVector = Vector3.Zero;
	    Quaternion rotation = Quaternion.Identity;
	    Vector3 position = Vector3.Zero;
	    // Only the view's rotation becomes the world matrix, so the axes turn with the camera but
	    // stay centered wherever the camera is.
	    _camera.View.Decompose(out unNeededVector, out rotation, out position);

	    Matrix rotationMatrix = Matrix.CreateFromQuaternion(rotation);
	    _scene.Effect.World = Matrix.Identity * rotationMatrix;

	    // A fixed eye 3 units out on +Z, looking at the origin with Y up, frames the 1.2-long
	    // axes. The scene's view and projection are saved first so they can be restored.
	    var cameraPosition = new Vector3(0, 0, 3);
      Matrix viewMatrix = _scene.Effect.View;
	    Matrix projectionMatrix = _scene.Effect.Projection;

	    _scene.Effect.View = Matrix.CreateLookAt(cameraPosition, Vector3.Zero, Vector3.Up);
	    _scene.Effect.Projection = Matrix.CreatePerspectiveFieldOfView(
	        1, _scene.GraphicsDevice.Viewport.AspectRatio, 1f, 30);
	    _scene.Effect.CurrentTechnique.Passes[0].Apply();
      // Six vertices make three lines.
      _scene.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, _axisLineVertices, 0,
	        _axisLineVertices.Length/2);

      _scene.DrawText(new Vector3(1.2f, 0f, 0.4f), "x", Color.Red);
	    _scene.DrawText(new Vector3(0f, 1.2f, 0.4f), "y", Color.Green);
	    _scene.DrawText(new Vector3(-0.1f, 0f, 1.6f), "z", Color.Blue);

      // The pass is reapplied after restoring, so the scene's matrices are active for the next
      // draw.
      _scene.GraphicsDevice.Viewport = oldViewport;
	    _scene.Effect.View = viewMatrix;
	    _scene.Effect.World = Matrix.Identity;
	    _scene.Effect.Projection = projectionMatrix;
	    _scene.Effect.CurrentTechnique.Passes[0].Apply();
	  }
	}
}
