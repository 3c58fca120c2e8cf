using System;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger
{
    /// <summary>
    /// One rule on a user-screen control: when the tag named ServerTagName satisfies Operator, the
    /// Action is executed; when it does not, the Action is restored.
    /// </summary>
    public class Trigger
    {
        private const string _SIGNAL = "Signal:";
        private const string _OPERATOR = ";Operator:";
        private const string _VALUE = ";Value:";
        private const string _ACTION = ";Action:";

        private TriggerList _triggerList;

        public Trigger()
        {
        }

        public Trigger(string serverTagName, Operator.Operator op, Action.EmptyAction action)
        {
            ServerTagName = serverTagName;
            Operator = op;
            Action = action;
        }

        public string ServerTagName { get; private set; }

        public Operator.Operator Operator { get; private set; }

        public Action.EmptyAction Action { get; private set; }

        public TriggerList TriggerList
        {
            get { return _triggerList; }
        }

        public void Databind(Control control, TriggerList triggerList)
        {
            _triggerList = triggerList;
            if (Action != null)
            {
                Action.Databind(control);
            }
        }

        /// <summary>
        /// True when <paramref name="tag"/> is this trigger's tag and satisfies the operator.
        /// </summary>
        internal bool IsTrue(IDataServerTag tag)
        {
            return tag != null && Operator != null && tag.Name == ServerTagName && Operator.IsTrue(tag);
        }

        internal static string Save(Trigger trigger)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(_SIGNAL);
            builder.Append(trigger.ServerTagName);
            builder.Append(_OPERATOR);
            if (trigger.Operator != null)
            {
                builder.Append(trigger.Operator.Name);
            }
            builder.Append(_VALUE);
            if (trigger.Operator != null && trigger.Operator.TriggerValue != null)
            {
                builder.Append(trigger.Operator.TriggerValue);
            }
            builder.Append(_ACTION);
            if (trigger.Action != null)
            {
                builder.Append(trigger.Action.GetType().Assembly);
                builder.Append(";");
                builder.Append(trigger.Action.GetType().FullName);
                builder.Append(";");
                builder.Append(trigger.Action.SaveToString());
            }
            return builder.ToString();
        }

        internal static Trigger LoadFromString(string triggerString)
        {
            Trigger trigger = new Trigger();

            int op = triggerString.IndexOf(_OPERATOR);
            int value = triggerString.IndexOf(_VALUE, op);
            int action = triggerString.IndexOf(_ACTION, value);

            trigger.ServerTagName = triggerString.Substring(_SIGNAL.Length, op - _SIGNAL.Length);
            string operatorName = triggerString.Substring(op + _OPERATOR.Length, value - op - _OPERATOR.Length);
            trigger.Operator = new UI.TriggerFormController().GetOperator(operatorName);
            trigger.Operator.TriggerValue = triggerString.Substring(value + _VALUE.Length, action - value - _VALUE.Length);

            string actionString = triggerString.Substring(action + _ACTION.Length);
            if (actionString.Length > 0)
            {
                string assemblyName = actionString.Substring(0, actionString.IndexOf(";"));
                actionString = actionString.Substring(actionString.IndexOf(";") + 1);
                string typeName = actionString.Substring(0, actionString.IndexOf(";"));
                actionString = actionString.Substring(actionString.IndexOf(";") + 1);

                System.Type actionType = Assembly.Load(assemblyName).GetType(typeName, true);
                if (typeof(Action.EmptyAction).IsAssignableFrom(actionType) && !actionType.IsAbstract)
                {
                    trigger.Action = Activator.CreateInstance(actionType) as Action.EmptyAction;
                    if (trigger.Action != null)
                    {
                        trigger.Action.LoadFromString(actionString);
                    }
                }
            }

            return trigger;
        }
    }
}
