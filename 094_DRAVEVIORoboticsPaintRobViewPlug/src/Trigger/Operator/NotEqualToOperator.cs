/*
 * A trigger operator, labelled "!=", that fires whenever a tag does not compare equal to
 * TriggerValue.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Operator
{
	public class NotEqualToOperator : Operator
	{
		public NotEqualToOperator()
			: base("!=")
		{
		}

		public NotEqualToOperator(int triggerValue)
			: this()
		{
			TriggerValue = triggerValue;
		}

		public override bool IsTrue(IDataServerTag value)
		{
			// Any nonzero CompareTo result, above or below, counts as true.
			return value.CompareTo(TriggerValue) != 0;
		}
	}
}
