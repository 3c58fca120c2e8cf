/*
 * Exposes an existing data-server tag under a new name by forwarding each value, metadata, method
 * and event member to it. Only the name passed to the base constructor belongs to the mapping
 * itself. The wrapped tag's own name is reported as ConnectionName.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup
{
  public class MappingTag :  ServerTagBase
  {
    private IDataServerTag _signalTag = null;

    /// <summary>
    /// The signal tag is not checked, so a null one makes every forwarded member throw
    /// NullReferenceException.
    /// </summary>
    public MappingTag(string name, IDataServerTag signalTag):
      base(name, null)
    {
      _signalTag = signalTag;
    }

    /// <summary>
    /// Handlers are attached to the wrapped tag's event itself, so callbacks carry whatever
    /// arguments that tag supplies.
    /// </summary>
    public override event DataChangeCallback OnDataChanged
    {
      add { _signalTag.OnDataChanged += value; }
      remove { _signalTag.OnDataChanged -= value; }
    }

    public override string ConnectionName
    {
      get { return _signalTag.Name; }
    }

    public override object Value
    {
      get
      {
        return _signalTag.Value;
      }
      // Writes go straight to the wrapped tag, so the value is shared with every other user of
      // that tag.
      set
      {
        _signalTag.Value = value;
      }
    }

    public override string Unit
    {
      get { return _signalTag.Unit; }
    }

    public override TagQuality Quality
    {
      get { return _signalTag.Quality; }
    }

    public override DateTime? TimeStamp
    {
      get { return _signalTag.TimeStamp; }
    }

    public override TimeSpan? Age
    {
      get { return _signalTag.Age; }
    }

    public override TagType Type
    {
      get { return _signalTag.Type; }
    }

    public override void SetValueNoChangeLogEntry(object value)
    {
      _signalTag.SetValueNoChangeLogEntry(value);
    }

    public override string ToString()
    {
      return _signalTag.ToString();
    }
  }
}
