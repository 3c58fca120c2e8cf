/*
 * Holds the active triggers and feeds each incoming signal sample to them in list order. Each
 * trigger whose CheckTrigger returns true raises OnTrigger with the sample timestamp, the trigger
 * name and the database flag, so listeners get one event per firing trigger per sample. Adding
 * skips names already present, and replacing and deleting look up the stored trigger by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger
{
    /// <summary>
    /// TriggerEngine class. 
    /// </summary>
    internal class TriggerEngine
    {
        /// <summary>
        /// CheckValueChange raises this without a null check, so a handler must be attached before
        /// samples arrive.
        /// </summary>
        internal event EventHandler<TriggerEventArgs> OnTrigger;
        private List<Model.Triggers.Trigger> _triggers = new List<Model.Triggers.Trigger>();

        /// <summary>
        /// TriggerEngine constructor.
        /// </summary>
        internal TriggerEngine()
        {
        }                

        /// <summary>
        /// Checks if value change is equal to trigger value.
        /// </summary>
        /// <param name="signal">The signal</param>
        /// <param name="newValue">The value</param>
        /// <param name="timestamp">The time of the sample</param>
        /// <param name="writeDB">Whether the trigger should be written to the database</param>
        internal void CheckValueChange(DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog.Signal signal, object newValue, long timestamp, bool writeDB = true)
        {
            // Every trigger is checked even after an earlier one fires, because CheckTrigger also
            // updates each trigger's edge state.
            foreach (Model.Triggers.Trigger t in _triggers)
            {
                if (t.CheckTrigger(signal.Name, newValue) == true)
                {
                    OnTrigger(this, new TriggerEventArgs(timestamp, t.Name, writeDB));
                    
                }                
            }
        }

        internal Model.Triggers.Trigger GetTriggerByName(string name)
        {
            // Returns null when no trigger has this exact, case-sensitive name.
            return _triggers.Where<Model.Triggers.Trigger>(element => element.Name.Equals(name)).FirstOrDefault();
        }

        internal void AddTrigger(Model.Triggers.Trigger trigger)
        {
            // A trigger whose name is already in use is not added and no error is reported;
            // ModifyTrigger replaces by name instead.
            if (!triggerNameExists(trigger))
            {
                if (trigger as Model.Triggers.CompositeTrigger != null)
                {
                    _triggers.Add(trigger as Model.Triggers.CompositeTrigger);
                }
                else if (trigger != null)
                {
                    _triggers.Add(trigger);
                }
            }
        }

        private Model.Triggers.Trigger GetTrigger(Model.Triggers.Trigger trigger)
        {
            return _triggers.Where<Model.Triggers.Trigger>(element => element.Name.Equals(trigger.Name)).FirstOrDefault();
        }

        private bool triggerNameExists(Model.Triggers.Trigger trigger)
        {
            bool retVal = false;
            if (GetTrigger(trigger) != null)
                retVal = true;
            return retVal;
        }

        private void ReplaceTrigger(Model.Triggers.Trigger trigger)
        {
            // If no stored trigger has this name, Remove(null) changes nothing and the trigger is
            // simply appended. The replacement always goes to the end of the list, which moves it
            // in the checking and event order.
            Model.Triggers.Trigger triggerToReplace = GetTrigger(trigger);
            _triggers.Remove(triggerToReplace);
            _triggers.Add(trigger);
        }

        internal void ModifyTrigger(Model.Triggers.Trigger trigger)
        {
            if (trigger as Model.Triggers.CompositeTrigger != null)
            {
                ReplaceTrigger(trigger as Model.Triggers.CompositeTrigger);
            }
            else if (trigger != null)
            {
                ReplaceTrigger(trigger);
            }
        }

        private void DeleteTrigger(Model.Triggers.Trigger trigger)
        {
            Model.Triggers.Trigger triggerToReplace = GetTrigger(trigger);
            // Removal matches by name, so a different instance that carries the same name removes
            // the stored one.
            _triggers.Remove(triggerToReplace);
        }

        internal void RemoveTrigger(Model.Triggers.Trigger trigger)
        {
            if (trigger as Model.Triggers.CompositeTrigger != null)
            {
                // For a composite the name-based delete runs twice; the second call removes
                // something only if another trigger still has that name.
                DeleteTrigger(trigger as Model.Triggers.CompositeTrigger);
            }
            if (trigger != null)
            {
                DeleteTrigger(trigger);
            }
        }

        internal IEnumerable<Model.Triggers.Trigger> GetAllTriggers()
        {
            // Returns a copy, so callers can enumerate it while triggers are added or removed.
            return _triggers.ToList();
        }
    }

    /// <summary>
    /// Carries one firing to OnTrigger handlers: the timestamp passed to CheckValueChange, the
    /// firing trigger's name, and whether the firing should be written to the database.
    /// </summary>
    public class TriggerEventArgs : EventArgs
    {
        internal TriggerEventArgs(long triggerTime, string triggerName, bool writeToDB = true)
        {
            TriggerTime = triggerTime;
            TriggerName = triggerName;
            WriteToDB = writeToDB;
        }

        public long TriggerTime { get; private set; }

        public string TriggerName { get; private set; }

        public bool WriteToDB { get; private set; }
    }
}
