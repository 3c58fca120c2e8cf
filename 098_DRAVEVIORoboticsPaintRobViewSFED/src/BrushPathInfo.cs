/*
 * Pairs a brush event with an optional robot target. It exposes the brush number and a position,
 * where the target's position wins over the brush event's.
 */
using Microsoft.Xna.Framework;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    public class BrushPathInfo
    {
        private RobTarget _robtarget;
        private BrushEventComponent _brushEvent;
        private Vector3 _position = new Vector3();

        public BrushPathInfo(BrushEventComponent brushEvent)
        {
            _brushEvent = brushEvent;
        }

        public BrushPathInfo(BrushEventComponent brushEvent, RobTarget robtarget) : this(brushEvent)
        {
            _robtarget = robtarget;
            _position = robtarget.Position;
        }

        public int CurrentBrushNumber
        {
            get { return _brushEvent.Number; }
        }

        public Vector3 Position
        {
            get
            {
                // A zero vector counts as "no target position", so a target exactly at the origin
                // also falls back to the brush event's position.
                if (_position == new Vector3())
                {
                    return _brushEvent.Position;
                }
                else
                {
                    return _position;
                }
            }
        }
    }
}
