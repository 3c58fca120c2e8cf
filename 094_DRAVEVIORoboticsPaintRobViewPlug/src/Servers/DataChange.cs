using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers
{
  /// <summary>
  /// Describes a Data Change returned from a read or a write operation.
  /// </summary>
  public class DataChange
  {
    /// <summary>
    /// A value paired with its timestamp; neither changes after construction.
    /// </summary>
    private DateTime _timestamp;
    private object _value;

    public DataChange(DateTime timestamp, object value)
    {
      _timestamp = timestamp;
      _value = value;
    }

    /// <summary>
    /// Gets the timestamp for the returned value.
    /// </summary>
    public DateTime Timestamp
    {
      get { return _timestamp; }
    }

    /// <summary>
    /// Gets the returned value.
    /// </summary>
    public object Value
    {
      get { return _value; }
    }
  }
}
