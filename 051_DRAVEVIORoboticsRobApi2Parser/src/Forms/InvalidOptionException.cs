/*
 * Raised when a value outside a select field's offered options is chosen, optionally wrapping an
 * inner cause.
 */
using System;

namespace DRAVEVIO.Robotics.RobApi2.Parser.Forms
{
    public class InvalidOptionException : Exception
    {
        public InvalidOptionException(string message) : base(message)
        {
        }

        public InvalidOptionException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
