/*
 * Base for triggers: CheckTrigger reports a firing for a named sample, IsTriggered the current
 * level, and CompositeOperator how a composite joins it with earlier children.
 */
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.Model.Triggers
{
    internal abstract class Trigger
    {
        internal abstract bool CheckTrigger(string name, object sampleValue);
         
        internal abstract bool IsTriggered();

        internal string Name { get; set; }

        internal Signal Signal { get; set; }

        internal CompositeTriggerOperators CompositeOperator { get; set; }
    }
}
