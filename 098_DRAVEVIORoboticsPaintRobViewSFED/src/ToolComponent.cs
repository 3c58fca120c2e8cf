using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>
    /// The tool model drawn at the first selected target of the active program, turned by the
    /// target's orientation. Not drawn when more than 100 targets are selected.
    /// </summary>
    public class ToolComponent : DrawableComponent
    {
        private const int MaxSelectedRobTargets = 100;
        private readonly DrawableController _controller;
        private readonly ToolModelData _modelData;

        public ToolComponent(IScene scene, DrawableController controller, ToolModelData modelData)
            : base(scene)
        {
            _controller = controller;
            _modelData = modelData;
            Visible = true;
        }

        public override void Draw()
        {
            SelectedStatus status = _controller.SelectedStatus;
            Model model = _modelData.Model;
            if (model == null || status == null || status.SelectedRobTargets.Count == 0 || status.SelectedRobTargets.Count > MaxSelectedRobTargets)
            {
                return;
            }
            RobTarget target = status.SelectedRobTargets[0];
            Matrix world = Matrix.CreateFromQuaternion(target.Rotation) * Matrix.CreateTranslation(target.Position);
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = _modelData.Bonetransforms[mesh.ParentBone.Index] * world;
                    effect.View = Scene.Effect.View;
                    effect.Projection = Scene.Effect.Projection;
                }
                mesh.Draw();
            }
        }
    }
}
