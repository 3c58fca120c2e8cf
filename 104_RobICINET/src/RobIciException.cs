/*
 * Thrown by the domain methods when the server answers with a JSON-RPC error; the message is that
 * error's string form.
 */
using System;

namespace RobICI.NET
{
    public class RobIciException : Exception
    {
        public RobIciException ()
        {
        }

        public RobIciException (string message):base(message)
        {
        }

        public RobIciException (string message, Exception innerException):base (message, innerException)
        {
        }
    }
}
