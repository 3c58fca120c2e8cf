using System;
using System.Linq;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    /// <summary>
    /// Event arguments with the cyclestate
    /// </summary>
    public class CycleStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new object from this event
        /// </summary>
        /// <param name="State">The current cyclestate</param>
        public CycleStateChangedEventArgs(CyclestateState State)
        {
            // The value is fixed at construction; the event arguments never change afterward.
            _state = State;
        }

        CyclestateState _state;

        /// <summary>
        /// The current cyclestatestate
        /// </summary>
        public CyclestateState State
        {
            get
            {
                return _state;
            }
        }
    }
}
