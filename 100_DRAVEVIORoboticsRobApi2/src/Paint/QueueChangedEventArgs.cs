using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    /// <summary>
    /// Event arguments with the work queue.
    /// </summary>
    public class QueueChangedEventArgs : EventArgs
    {
        public QueueChangedEventArgs(List<QueueEntry> list)
        {
            // This replaces the empty default list, so Queue is null if null is passed.
            this._list = list;
        }

        private List<QueueEntry> _list = new List<QueueEntry>();

        /// <summary>
        /// Gets the work queue.
        /// </summary>
        public IEnumerable<QueueEntry> Queue
        {
            // Exposes the caller's list itself, so changes made to it later show through here.
            get { return this._list; }
        }
    }
}
