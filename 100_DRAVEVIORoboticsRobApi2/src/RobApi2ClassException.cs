using System;

namespace DRAVEVIO.Robotics.RobApi2
{
  /// <summary>
  /// Exception thrown by API
  /// </summary>
  [Serializable]
  public class RobApi2ClassException : Exception
  {
    /// <summary>
    /// Message is a composite format string, so literal braces must be doubled or FormatException
    /// is thrown.
    /// </summary>
    public RobApi2ClassException(string message, params object[] args) : base(string.Format(message, args))
    {
    }
  }
}
