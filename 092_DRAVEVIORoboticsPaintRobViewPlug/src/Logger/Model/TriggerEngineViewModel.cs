/*
 * Passes trigger list operations from the logger UI layer straight to a shared TriggerEngine, and
 * keeps the owning LoggerViewModel for callers that need it. Reads return the engine's copies of
 * its list, and lookups, replacements and removals all match triggers by name inside the engine.
 */
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.Model
{
    internal class TriggerEngineViewModel
    {
        private TriggerEngine _triggerEngine = null;
        internal LoggerViewModel LoggerViewModel { get; private set; }
        internal TriggerEngineViewModel(LoggerViewModel loggerViewModel, TriggerEngine triggerEngine)
        {
            LoggerViewModel = loggerViewModel;
            _triggerEngine = triggerEngine;
        }

        internal IEnumerable<Triggers.Trigger> GetTriggers()
        {
            return _triggerEngine.GetAllTriggers();
        }

        internal void AddTrigger(Triggers.Trigger trigger)
        {
            _triggerEngine.AddTrigger(trigger);
        }

        internal Triggers.Trigger GetTriggerByName(string name)
        {
            return _triggerEngine.GetTriggerByName(name);
        }

        /// <summary>
        /// The engine replaces by Name, so the passed trigger must carry the name of the one it
        /// replaces; a null trigger is ignored here.
        /// </summary>
        internal void ModifyTrigger(Triggers.Trigger trigger)
        {
            if (trigger != null)
                _triggerEngine.ModifyTrigger(trigger);
        }

        internal void RemoveTrigger(Triggers.Trigger trigger)
        {
            if (trigger != null)
                _triggerEngine.RemoveTrigger(trigger);
        }
    }
}
