using System;

namespace DRAVEVIO.Robotics.RobApi2
{
    /// <summary>
    /// Connection changed event arguments
    /// </summary>
    public class ConnectionChangedEventArgs :EventArgs
    {
        /// <summary>
        /// A connection changed event arguments instance.
        /// </summary>
        /// <param name="connectionState">The connection state.</param>
        public ConnectionChangedEventArgs(RobApi2ConnectionState connectionState)
        {
            // The state is fixed at construction; a later change needs a new instance of the event
            // arguments.
            ConnectionState = connectionState;
        }
        /// <summary>
        /// Returns the connection state.
        /// </summary>
        public RobApi2ConnectionState ConnectionState { get ; private set; }

    }
}
