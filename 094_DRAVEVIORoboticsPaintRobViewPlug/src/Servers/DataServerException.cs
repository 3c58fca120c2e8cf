/*
 * Exception type whose only constructor passes a message to the base Exception.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers
{
    public class DataServerException : Exception
    {
        public DataServerException(string message) :
            base(message)
        {
        }
    }
}
