/*
 * Fires when one boolean signal reaches a chosen level. DigitalOperator is the value that counts
 * as triggered, and both accessor methods return it so validation can check that it is a bool.
 * CheckTrigger ignores other signals, stores the latest sample and returns true only on the sample
 * where the signal changes into that level. IsTriggered reports whether the latest sample equals
 * that level.
 */
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.Model.Triggers
{
    internal class DigitalTrigger : Trigger
    {
        internal bool DigitalOperator { get; set; }

        bool _triggeredLastSample = false;

        public DigitalTrigger(string name, bool digitalOperator, Signal signal, CompositeTriggerOperators op = CompositeTriggerOperators.Unspecified)
        {
            Name = name;
            Signal = signal;
            CompositeOperator = op;
            DigitalOperator = digitalOperator;
        }
        
        /// <summary>
        /// Defaults to false before any sample, so a trigger waiting for false reports IsTriggered
        /// true until the first sample arrives.
        /// </summary>
        internal bool LastTriggeredValue { get; private set; }


        public DigitalTrigger(bool digitalOperator, Signal signal, CompositeTriggerOperators op = CompositeTriggerOperators.Unspecified)
        {
            Name = String.Empty;
            Signal = signal;
            CompositeOperator = op;
            DigitalOperator = digitalOperator;
        }

        internal object GetOperator()
        {
            return DigitalOperator;
        }

        internal object GetTriggerSetValue()
        {            
            return DigitalOperator;
        }

        private bool ResolveTriggerLogic(bool value)
        {
            return (value == DigitalOperator);
        }

        internal override bool CheckTrigger(string name, object sampleValueObject)
        {
            if (Signal.Name == name)
            {
                // Convert.ToBoolean accepts bools, numbers (non-zero is true) and "True"/"False"
                // text; other values throw.
                bool sampleValue = Convert.ToBoolean(sampleValueObject);
                LastTriggeredValue = sampleValue;
                bool vLogic = ResolveTriggerLogic(sampleValue);
                // Example waiting for true: samples false, true, true, false, true return false,
                // true, false, false, true.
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
                // Reached only when neither the previous nor the current sample matched, so this
                // returns false.
                return ResolveTriggerLogic(LastTriggeredValue);
            }            
            return false;
        }
        internal override bool IsTriggered()
        {
            return ResolveTriggerLogic(LastTriggeredValue);
        }
    }
}
