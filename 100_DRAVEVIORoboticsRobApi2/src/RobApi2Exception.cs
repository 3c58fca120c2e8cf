using System;

namespace DRAVEVIO.Robotics.RobApi2
{
    /// <summary>
    /// An exception thrown if an action failed but the code on the controller was successful.
    /// </summary>
    [Serializable]
    public class RobApi2Exception : Exception
    {
        /// <summary>
        /// Only the message is passed to the base constructor; no inner exception is kept.
        /// </summary>
        public RobApi2Exception(string message) : base(message)
        {
        }
    }
}
