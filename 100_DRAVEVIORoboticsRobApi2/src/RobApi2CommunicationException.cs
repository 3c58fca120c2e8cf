using System;

namespace DRAVEVIO.Robotics.RobApi2
{
  /// <summary>
  /// Exception thrown in case of communication error with the controller
  /// </summary>
  [Serializable]
  public class RobApi2CommunicationException : Exception
  {
    /// <summary>
    /// A placeholder index past the supplied arguments throws FormatException instead of creating
    /// this exception.
    /// </summary>
    public RobApi2CommunicationException(string message, params object[] args) : base(string.Format(message, args))
    {
    }
  }
}
