using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger
{
    /// <summary>
    /// Handed to an action when a trigger or event fires.
    /// </summary>
    public class TriggerEventArgs : EventArgs
    {
        public TriggerEventArgs(EventArgs originalEventArgs)
        {
            OriginalEventArgs = originalEventArgs;
        }

        public EventArgs OriginalEventArgs { get; private set; }
    }
}
