using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;
using Microsoft.Xna.Framework;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>
    /// Picking in the scene: the ray under the mouse cursor, the program whose targets are picked
    /// and edited, and the controller the resulting commands run through (so they can be undone).
    /// </summary>
    public class SelectionComponent : I3DComponent
    {
        private readonly IScene _scene;
        private readonly InputComponent _input;
        private readonly DrawableController _drawableController;

        public SelectionComponent(IScene scene, InputComponent input, DrawableController drawableController)
        {
            _scene = scene;
            _input = input;
            _drawableController = drawableController;
        }

        public RapidProgram RapidProgram
        {
            get { return _drawableController.RapidProgram; }
        }

        public void Initialize()
        {
        }

        public void Update()
        {
        }

        /// <summary>The ray from the camera through the mouse position, in world coordinates.</summary>
        public Ray CalculateCursorRay()
        {
            Vector2 mouse = _input.GetMousePosition();
            Matrix projection = _scene.Effect.Projection;
            Matrix view = _scene.Effect.View;
            Vector3 near = _scene.GraphicsDevice.Viewport.Unproject(new Vector3(mouse, 0f), projection, view, Matrix.Identity);
            Vector3 far = _scene.GraphicsDevice.Viewport.Unproject(new Vector3(mouse, 1f), projection, view, Matrix.Identity);
            Vector3 direction = far - near;
            direction.Normalize();
            return new Ray(near, direction);
        }

        public bool Execute(Command command)
        {
            return _drawableController.Execute(command);
        }
    }
}
