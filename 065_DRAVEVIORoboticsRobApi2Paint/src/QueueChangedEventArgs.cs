using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    public class QueueChangedEventArgs : EventArgs
    {
        List<QueueEntry> _list = new List<QueueEntry>();

        /// <summary>
        /// The caller's list is stored as-is and is not copied.
        /// </summary>
        public QueueChangedEventArgs(List<QueueEntry> list)
        {
            _list = list;
        }

        /// <summary>
        /// Returns an enumeration of the current queue in TpPaint.
        /// </summary>
        public IEnumerable<QueueEntry> Queue
        {
            get { return _list; }
        }
    }
}
