/*
 * Checks a candidate trigger before accepting it as the current Trigger, using dynamic dispatch to
 * reach GetTriggerSetValue and GetOperator, which exist only on the subclasses. A trigger passes
 * only if it has a Signal and is either an analog trigger holding a double threshold with a
 * SimpleTriggerOperators operator, or a digital trigger holding a bool level.
 */
using DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.Model.Triggers;
using System.IO;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.Model
{
    internal class TriggerViewModel
    {
        private TriggerEngineViewModel _triggerEngineViewModel;
        internal Trigger Trigger { get; private set; }
        internal TriggerViewModel(TriggerEngineViewModel triggerEngineViewModel)
        {
            _triggerEngineViewModel = triggerEngineViewModel;
        }

        /// <summary>
        /// On failure the previous Trigger is kept and false is returned.
        /// </summary>
        internal bool SetTrigger(Trigger trigger)
        {
            if (ValidateTrigger(trigger))
            {
                Trigger = trigger;
                return true;
            }
            return false;
        }

        private bool ValidateTrigger(dynamic trigger)
        {
            bool isAnalogOK = false;
            bool isComparisonOK = false;

            bool hasSignalObject = trigger.Signal != null;

            // Any other subclass, such as a composite, leaves both flags false and is rejected.
            if (trigger is AnalogTrigger)
            {
                isAnalogOK = ValidateAnalogValue(trigger.GetTriggerSetValue());
                isComparisonOK = trigger.GetOperator() is SimpleTriggerOperators;
            }
                
            if (trigger is DigitalTrigger)
            {
                isAnalogOK = ValidateDigitalValue(trigger.GetTriggerSetValue());
                isComparisonOK = trigger.GetOperator() is bool;                
            }

            return hasSignalObject && isAnalogOK && isComparisonOK;                                      
        }

        private bool ValidateName(string triggerNameString)
        {
            // IndexOfAny runs before the blank check, so a null name throws instead of returning
            // false.
            bool nameOK = triggerNameString.IndexOfAny(Path.GetInvalidFileNameChars()) == -1;
            bool notEmpty = !string.IsNullOrWhiteSpace(triggerNameString);
            return nameOK && notEmpty; 
        }

        private bool ValidateAnalogValue(object analogValue)
        {
            double result = 0;
            // The type check is strict: a boxed int 5 fails here even though its text parses as a
            // double.
            bool objectOK = analogValue is double;
            bool parsedOK = double.TryParse(analogValue.ToString(), out result);
            return objectOK && parsedOK;
        }

        private bool ValidateDigitalValue(object digitalValue)
        {
            bool result = false;
            bool objectOK = digitalValue is bool;
            bool parsedOK = bool.TryParse(digitalValue.ToString(), out result);
            return objectOK && parsedOK;
        }
    }
}
