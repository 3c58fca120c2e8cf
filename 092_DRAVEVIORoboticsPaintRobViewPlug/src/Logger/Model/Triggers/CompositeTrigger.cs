/*
 * Combines child triggers into one condition and fires on its rising edge. Each sample is passed
 * to every child, and the children's levels from IsTriggered are folded left to right. The first
 * child's level is taken as it is, and each later child joins with its own CompositeOperator (And,
 * Or, Xor; any other value replaces the result so far). CheckTrigger stores the combined level and
 * returns true only when it changes from false to true.
 */
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.Model.Triggers
{
    internal class CompositeTrigger : Trigger
    {
        private bool _previousStatus = false;
        private List<Trigger> _triggers = new List<Trigger>();

        internal CompositeTrigger()
        {
            _triggers = new List<Trigger>();
            Name = string.Empty;
            CompositeOperator = CompositeTriggerOperators.And;
        }

        public IEnumerable<Trigger> Triggers
        {
            get
            {
                // Returns a copy, so callers cannot change the child list through it.
                return _triggers.ToList();
            }
        }

        internal CompositeTrigger(Trigger trigger)
        {
            // A child whose CompositeOperator is Unspecified is dropped here, which leaves the
            // composite empty.
            if (VerifyTrigger(trigger))
            {
                _triggers.Add(trigger);
            }
            Name = string.Empty;
        }

        internal CompositeTrigger(IEnumerable<Trigger> triggers, string name)
        {
            _triggers = triggers.ToList();
            Name = name;
        }

        private bool VerifyTrigger(Trigger trigger)
        {
            bool retVal = false;

            if (trigger.CompositeOperator != CompositeTriggerOperators.Unspecified)
            {
                retVal = true;
            }


            return retVal;
        }

        internal void AddTrigger(Trigger trigger)
        {
            _triggers.Add(trigger);
        }

        internal void Remove(Trigger trigger)
        { 
            _triggers.Remove(trigger);
        }

        internal override bool CheckTrigger (string name, object sampleValueObject)
        {
            bool retVal = true;
            bool isFirst = true;
            foreach (Trigger t in _triggers)
            {              
                // Every child sees every sample; children on other signals ignore it and keep
                // their last level.
                t.CheckTrigger(name, sampleValueObject);
                bool childTriggered = t.IsTriggered();
                if (isFirst)
                {
                    retVal = childTriggered;
                    isFirst = false;
                    continue;
                }
                switch (t.CompositeOperator)
                {
                    case CompositeTriggerOperators.And:
                        retVal &= childTriggered;
                        break;
                    case CompositeTriggerOperators.Or:
                        retVal |= childTriggered;
                        break;
                    case CompositeTriggerOperators.Xor:
                        retVal ^= childTriggered;
                        break;
                    // Example: children A (first), B with Or and C with And, at levels true,
                    // false, false, give (true | false) & false = false.
                    default:
                        retVal = childTriggered;
                        break;

                }
            }

            // With no children the loop is skipped and retVal stays true, so the first call
            // returns true.
            if (_previousStatus != retVal && retVal == true)
            {
                _previousStatus = retVal;
                return true;
            }
            else
            {
                _previousStatus = retVal;
                return false;
            }
        }

        internal override bool IsTriggered()
        {
            return _previousStatus;
        }
    }
}
