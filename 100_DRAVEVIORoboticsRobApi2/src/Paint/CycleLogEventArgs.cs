/*
 * Event data carrying one cycle-log entry; CycleLog passes its latest entry.
 */
using System;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    public class CycleLogEventArgs : EventArgs
    {
        public CycleLogEventArgs(CycleLogEntry entry)
        {
            CycleLogEntry = entry;
        }

        public CycleLogEntry CycleLogEntry { get; private set; }
    }
}
