/*
 * Trigger operator "<" that is true when the tag's CompareTo against TriggerValue returns a
 * negative number.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Operator
{
  public class LessThanOperator : Operator
  {
    public LessThanOperator()
      : base("<")
    {
    }

    public override bool IsTrue(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.IDataServerTag value)
    {
      return value.CompareTo(TriggerValue) < 0;
    }
  }
}
