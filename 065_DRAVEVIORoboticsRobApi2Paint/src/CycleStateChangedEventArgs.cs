/*
 * Carries the cycle state value to handlers of the cycle state changed event, as read when the
 * event was raised.
 */
using System;
using DRAVEVIO.Robotics.RobApi2.Parser;
using DRAVEVIO.Robotics.RobApi2.Parser.Forms;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    public class CycleStateChangedEventArgs : EventArgs
    {
        private CyclestateState _state;
        public CycleStateChangedEventArgs(CyclestateState State)
        {
            _state = State;
        }

        public CyclestateState State
        {
            get
            {
                return _state;
            }
        }
    }
}
