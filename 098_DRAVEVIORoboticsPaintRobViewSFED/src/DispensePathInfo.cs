/*
 * Immutable sample of a dispense path: a position, whether dispensing is on there, and the bead
 * color to draw, all fixed by the constructor and exposed read-only.
 */
using Microsoft.Xna.Framework;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    public class DispensePathInfo
    {
        Vector3 _position;
        bool _dispenseOn;
        Color _beadColor;


        public DispensePathInfo(Vector3 position, bool dispenseOn, Color beadColor)
        {
            _position = position;
            _dispenseOn = dispenseOn;
            _beadColor = beadColor;
        }
        public Vector3 Position { get { return _position; } }
        public bool DispenseOn { get { return _dispenseOn; } }
        public Color BeadColor { get { return _beadColor; } }

    }
}
