/*
 * Draws a translucent yellow sphere of radius 50 around a robot target as a selection marker. It
 * is rebuilt whenever the target moves, and it is more opaque while the target is selected.
 */
using System;
using Microsoft.Xna.Framework;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;
using Microsoft.Xna.Framework.Graphics;
using DRAVEVIO.Robotics.Paint.Rapid;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    public class RobTargetSelectionComponent : DrawableComponent
    {
        RobTarget _robTarget;
        GraphicsFactory.Sphere _sphere;
        Instruction _instruction;
        ZoneData _zoneData;

        /// <summary>
        /// Stores the target and instruction; the sphere is only built on the first Draw.
        /// </summary>
        public RobTargetSelectionComponent(IScene Scene, RobTarget robTarget, Instruction instruction)
            : base(Scene)
        {
            _robTarget = robTarget;
            _instruction = instruction;
        }

        public override void Draw()
        {
            // Any failure is swallowed so one bad component does not stop the scene frame.
            try
            {
                // The sphere's vertices are built at its position, so it is built again when the
                // target has moved.
                if (_sphere == null || _sphere.Position != _robTarget.Position)
                {
                    _sphere = new GraphicsFactory.Sphere(50f, _robTarget.Position, Color.Yellow);
                }
                if(_robTarget.Selected)
                {
                    // A selected target's sphere is drawn at alpha 0.2; an unselected one at 0.05.
                    _sphere.Alpha = 0.2f;
                }
                else
                {
                    _sphere.Alpha = 0.05f;
                }
                // For a triangle list the primitive count is the index count divided by 3, so 300
                // indices draw 100 triangles.
                Scene.DrawUserIndexedPrimitives(
                   PrimitiveType.TriangleList,
                   _sphere.Vertices, 0, _sphere.Vertices.Length,
                   _sphere.Indices, 0, _sphere.Indices.Length / 3,
                   VertexPositionColorNormal.VertexDeclaration, _sphere.Alpha);
            }
            catch (Exception) { }
        }
    }
}
