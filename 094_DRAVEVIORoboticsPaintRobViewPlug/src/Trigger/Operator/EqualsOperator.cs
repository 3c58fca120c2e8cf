/*
 * Trigger operator "==" that is true when the tag's CompareTo against TriggerValue returns zero.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Operator
{
  public class EqualsOperator : Operator
  {
    public EqualsOperator()
      : base("==")
    {
    }

    /// <summary>
    /// Sets TriggerValue after the symbol is fixed.
    /// </summary>
    public EqualsOperator(int triggerValue)
      : this()
    {
      this.TriggerValue = triggerValue;
    }

    public override bool IsTrue(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.IDataServerTag value)
    {
      return value.CompareTo(TriggerValue) == 0;
    }
  }
}
