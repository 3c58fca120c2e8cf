/*
 * Immutable pairing of a brush number with a 3D position, set once in the constructor and read
 * through get-only properties; MotionPath keeps a list of these.
 */
using DRAVEVIO.Robotics.Paint.Rapid;
using Microsoft.Xna.Framework;

namespace DRAVEVIO.Robotics.Paint.RobView.DrawableComponents
{
    public class BrushPathInfo
    {
        int _currentBrushNumber;
        Vector3 _position;
        
        public BrushPathInfo(int currentBrushNumber, Vector3 position)
        {
            _currentBrushNumber = currentBrushNumber;
            _position = position;
        }

        public int CurrentBrushNumber
        {
            get { return _currentBrushNumber; }
        }

        public Vector3 Position
        {
            get { return _position; }
        }
    }
}
