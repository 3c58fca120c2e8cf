/*
 * Event arguments that carry one RobotstateState value, captured at construction and exposed
 * read-only; Robotstate creates one for each notification it sends to its subscribers.
 */
using System;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    /// <summary>
    /// Event argument for  DRAVEVIO.Robotics.RobApi2.Paint.Robotstate
    /// </summary>
    public class RobotStateChangedEventArgs: EventArgs
    {

        private RobotstateState _state;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="State"></param>
        public RobotStateChangedEventArgs (RobotstateState State)
        {
            _state = State;
        }

        public RobotstateState State
        {
            get
            {
                return _state;
            }
        }
    }
}
