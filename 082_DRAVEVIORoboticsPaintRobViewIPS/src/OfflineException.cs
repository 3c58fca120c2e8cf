using System;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    /// <summary>
    /// The IPS could not be reached, so what was asked cannot be decided yet.
    /// </summary>
    public class OfflineException : Exception
    {
        public OfflineException(string message)
            : base(message)
        {
        }
    }
}
