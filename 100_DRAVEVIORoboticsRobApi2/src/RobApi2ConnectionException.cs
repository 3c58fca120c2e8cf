using System;

namespace DRAVEVIO.Robotics.RobApi2
{
    /// <summary>
    /// Thrown if there is a problem connecting to the controller.  Please verify the IP address, username, password..
    /// </summary>
    [Serializable]
    public class RobApi2ConnectionException: Exception
    {
        /// <summary>
        /// Use when there is no underlying exception to wrap.
        /// </summary>
        public RobApi2ConnectionException(string message) : base(message)
        {

        }

        /// <summary>
        /// Keeps the underlying failure as InnerException.
        /// </summary>
        public RobApi2ConnectionException(string message, Exception ex) : base (message, ex)
        {

        }
    }
}
