using System;

namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// EventArgs used for the <see cref="RobotStudioAPI.DataRecorderTick"/> event.
    /// </summary>
    public class DataRecorderTickEventArgs : EventArgs
    {
        /// <summary>
        /// Constructs a new DataRecorderTickEventArgs
        /// </summary>
        /// <param name="time">The current time in the simulation</param>
        public DataRecorderTickEventArgs(double time)
        {
            // Simulation time at this tick.
            Time = time;
        }

        /// <summary>
        /// Gets the current simulation time.
        /// </summary>
        public double Time { get; private set; }
    }

}
