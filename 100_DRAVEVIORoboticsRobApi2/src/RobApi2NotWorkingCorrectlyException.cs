/*
 * Exception type that carries only a message, marked serializable.
 */
namespace DRAVEVIO.Robotics.RobApi2
{
    using System;

    [Serializable]
    public class RobApi2NotWorkingCorrectlyException : Exception
    {
        public RobApi2NotWorkingCorrectlyException(string message) 
            : base(message)
        {}
    }
}
