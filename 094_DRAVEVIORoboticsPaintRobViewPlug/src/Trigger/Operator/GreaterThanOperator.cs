/*
 * Trigger operator ">" that is true when the tag's CompareTo against TriggerValue returns a
 * positive number.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Operator
{
  public class GreaterThanOperator : Operator
  {
    public GreaterThanOperator()
      : base(">")
    {
    }


    public override bool IsTrue(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.IDataServerTag value)
    {
      return value.CompareTo(TriggerValue) > 0;
    }
  }
}
