using System;

namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// EventArgs for collection changed events.
    /// </summary>
    public class CollectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="firstAffectedIndex">The lowest index affected by this change.</param>
        public CollectionChangedEventArgs(int firstAffectedIndex)
        {
            // Indices from this value upward may have changed.
            FirstAffectedIndex = firstAffectedIndex;
        }

        /// <summary>
        /// The lowest index affected by this change.
        /// </summary>
        public int FirstAffectedIndex { get; private set; }
    }
}
