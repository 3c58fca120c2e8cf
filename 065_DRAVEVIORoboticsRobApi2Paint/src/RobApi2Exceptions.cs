/*
 * Defines two exception types that differ only in name; each constructor passes its message and
 * arguments through string.Format, so the message is a composite format string.
 */
using System;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{

    #region RobApi2ClassException
    public class RobApi2ClassException : System.Exception
    {
        /// <summary>
        /// Braces in message are read as placeholders, and one with no matching argument throws
        /// FormatException.
        /// </summary>
        public RobApi2ClassException(string message, params object[] args)
            : base(string.Format(message, args))
        {
        }
    }
    #endregion

    #region RobApi2CommunicationException
    /// <summary>
    /// An exception thrown if a communication error is encountered.
    /// </summary>
    public class RobApi2CommunicationException : System.Exception
    {
        public RobApi2CommunicationException(string message, params object[] args)
            : base(string.Format(message, args))
        {
        }
    }
    #endregion
}
