using Microsoft.Xna.Framework;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>Vector helpers the editor's picking and dragging use.</summary>
    public static class XnaHelpers
    {
        /// <summary>Rotates a point about an axis through origin by the given angle (radians).</summary>
        public static Vector3 RotateAroundPoint(Vector3 point, Vector3 origin, Vector3 axis, float radians)
        {
            Matrix rotation = Matrix.CreateFromAxisAngle(Vector3.Normalize(axis), radians);
            return Vector3.Transform(point - origin, rotation) + origin;
        }
    }
}
