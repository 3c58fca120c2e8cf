using DRAVEVIO.Robotics.RobotStudio;

namespace RobotStudio.API.Core
{
    /// <summary>
    /// The SubscriptionScope specifies to which events a client will be subscribed to. 
    /// 
    /// All: The entire project tree is subscribed to.
    /// Hierarchy: The specified ProjectObject node, including its children will be subscribed to.
    /// Object: Only the specified ProjectObject node will be subscribed to.
    /// </summary>
    public enum SubscriptionScope
    {
        /// <summary>
        /// With All, every change in the project tree is delivered.
        /// </summary>
        All,
        Hierarchy,
        Object
    }

    /// <summary>
    /// Information about a ProjectObject that has been removed, and the Project it belonged to.
    /// </summary>
    public struct RemovedObjectInfo
    {
        /// <summary>
        /// The Project is kept with the removed object, since the object no longer sits in the tree
        /// that would lead back to it.
        /// </summary>
        public Project Project;
        public ProjectObject ProjectObject;
    }

    /// <summary>
    /// The state of the undo manager.
    /// </summary>
    public enum UndoManagerState
    {
        /// <summary>
        /// Only None means no undo step is running; IsInUndoStep treats any other value, including
        /// the aborted ones, as in a step.
        /// </summary>
        None,
        AbortedClear,
        AbortedRollback,
        Active
    }
}
