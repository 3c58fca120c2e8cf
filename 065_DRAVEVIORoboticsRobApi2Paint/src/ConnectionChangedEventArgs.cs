using System;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    /// <summary>
    /// Event args for connection
    /// </summary>
    public class ConnectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the connection state after the change.
        /// </summary>
        public ConnectionChangedEventArgs(RobApi2ConnectionState connectionState)
        {
            ConnectionState = connectionState;
        }

        /// <summary>
        /// connectionstate after change
        /// </summary>
        public RobApi2ConnectionState ConnectionState { get; private set; }
    }
}
