using System;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary
{
    /// <summary>
    /// The time segment between the two markers of a TimeSegmentControl.
    /// </summary>
    public class TimeSegmentEventArgs : EventArgs
    {
        public TimeSegmentEventArgs(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public DateTime Start { get; private set; }
        public DateTime End { get; private set; }
    }
}
