/*
 * Fires when one signal's samples move into a numeric condition, comparing each sample with a
 * fixed threshold through one of six comparison operators. CheckTrigger ignores samples for other
 * signals, records the latest matching sample, and returns true only on the sample where the
 * condition turns from false to true. IsTriggered re-evaluates the condition against the latest
 * sample, so a composite can read its current level.
 */
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.Model.Triggers
{
    internal class AnalogTrigger : Trigger
    {
        internal double AnalogValue { get; set; }
        internal SimpleTriggerOperators AnalogOperator { get; set; }

        /// <summary>
        /// Remembers whether the previous sample met the condition; this is what stops repeat
        /// firing while the condition keeps holding.
        /// </summary>
        bool _triggeredLastSample = false;

        public AnalogTrigger(double value, string name, SimpleTriggerOperators operators, Signal signal, CompositeTriggerOperators op = CompositeTriggerOperators.Unspecified)
        {
            Name = name;
            Signal = signal;
            CompositeOperator = op;
            AnalogOperator = operators;
            AnalogValue = value;
        }

        /// <summary>
        /// This constructor does not set Name, so it stays null.
        /// </summary>
        public AnalogTrigger(double value, SimpleTriggerOperators operators, Signal signal, CompositeTriggerOperators op = CompositeTriggerOperators.Unspecified)
        {
            Signal = signal;
            CompositeOperator = op;
            AnalogOperator = operators;
            AnalogValue = value;
        }

        internal object GetOperator()
        {
            return AnalogOperator;
        }

        /// <summary>
        /// Holds the most recent sample for this signal, whether or not it fired. Before any sample
        /// it is 0, so with lessthan 10 IsTriggered reports true.
        /// </summary>
        internal double LastTriggeredValue { get; private set; }

        internal object GetTriggerSetValue()
        {            
            return AnalogValue; 
        }

        /// <summary>
        /// An operator value not listed below evaluates to false; equals and notequals compare the
        /// doubles exactly.
        /// </summary>
        private bool ResolveTriggerLogic(double value)
        {
            bool retVal = false;
            switch (AnalogOperator)
            {
                case SimpleTriggerOperators.lessthan:
                    {
                        retVal = value < AnalogValue;
                        break;
                    }
                case SimpleTriggerOperators.morethan:
                    {
                        retVal = value > AnalogValue;
                        break;
                    }
                case SimpleTriggerOperators.equals:
                    {
                        retVal = value == AnalogValue;
                        break;
                    }
                case SimpleTriggerOperators.lessorequal:
                    {
                        retVal = value <= AnalogValue;
                        break;
                    }
                case SimpleTriggerOperators.moreorequal:
                    {
                        retVal = value >= AnalogValue;
                        break;
                    }
                case SimpleTriggerOperators.notequals:
                    {
                        retVal = value != AnalogValue;
                        break;
                    }
                default:
                    {
                        retVal = false;
                        break;
                    }
            }
            return retVal;
        }

        internal override bool CheckTrigger(string name, object sampleValueObject)
        {
            if (Signal.Name == name)
            {
                double sampleValue = Convert.ToDouble(sampleValueObject);
                LastTriggeredValue = sampleValue;
                bool vLogic = ResolveTriggerLogic(sampleValue);
                // Example with morethan 10: samples 5, 12, 15, 8, 11 return false, true, false,
                // false, true, because at 15 the condition still holds and 8 only resets the flag.
                if (_triggeredLastSample && vLogic)
                {
                    return false;
                }
                else if (_triggeredLastSample && !vLogic)
                {
                    _triggeredLastSample = false;
                    return false;
                }
                else if (!_triggeredLastSample && vLogic)
                {
                    _triggeredLastSample = true;
                    return true;
                }
                else
                {
                    // Reached only when neither the previous nor the current sample met the
                    // condition, so this re-evaluation yields false.
                    return VerifyIfValueEqualsSetPoint();
                }
            }
            return false;
        }

        private bool VerifyIfValueEqualsSetPoint()
        {
            return ResolveTriggerLogic(LastTriggeredValue);            
        }

        internal override bool IsTriggered()
        {
            return ResolveTriggerLogic(LastTriggeredValue);
        }
    }
}
