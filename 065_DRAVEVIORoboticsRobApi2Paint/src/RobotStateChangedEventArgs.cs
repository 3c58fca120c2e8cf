using System;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    /// <summary>
    /// Eventargs used when the robot state changes
    /// </summary>
    public class RobotStateChangedEventArgs : EventArgs
    {
        RobotstateState _state;

        /// <summary>
        /// Creates a <see cref="RobotStateChangedEventArgs">RobotStateChangedEventArgs</see>
        /// </summary>
        /// <param name="state">Current robot state</param>
        public RobotStateChangedEventArgs(RobotstateState state)
        {
            _state = state;
        }

        /// <summary>
        /// Current robot state.
        /// </summary>
        /// <returns><see cref="RobotstateState">RobotstateState</see></returns>
        public RobotstateState State
        {
            get { return _state; }
        }
    }
}
