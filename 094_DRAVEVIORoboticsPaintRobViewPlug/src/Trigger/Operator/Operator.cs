using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Operator
{
    /// <summary>
    /// The comparison of a trigger: is a tag's value in the wanted relation to TriggerValue?
    /// </summary>
    public abstract class Operator
    {
        protected Operator(string symbol)
        {
            Name = symbol;
        }

        /// <summary>The operator's symbol, e.g. "==".</summary>
        public string Name { get; private set; }

        public object TriggerValue { get; set; }

        public abstract bool IsTrue(IDataServerTag value);

        public override string ToString()
        {
            return Name;
        }
    }
}
