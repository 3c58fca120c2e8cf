/*
 * Mutable value type pairing label text with a 3D position; assigning it copies both fields.
 */
using Microsoft.Xna.Framework;

namespace DRAVEVIO.Robotics.Paint.RobView.DrawableComponents
{
    public struct LabelInfo
    {
        public string Text;
        public Vector3 Position;

        public LabelInfo(string text, Vector3 position)
        {
            Text = text;
            Position = position;
        }
    }
}
