using DRAVEVIO.Robotics.RobotStudio;

namespace RobotStudio.API.Internal
{
    /// <summary>
    /// Object event enumeration for INTERNAL handling and the CommandBar
    /// </summary>
    public enum InternalEventType
    {
        /// <summary>
        /// Explicit values are not set, so the order of members defines their numeric values.
        /// </summary>
        Project,     // A project object was added/removed from the workspace
        Parent,      // A project object was moved in the workspace
        Deleted,     // A project object was deleted in the workspace
        /// <summary>
        /// May be raised for objects that only took part in an undo or redo, without being added or
        /// moved.
        /// </summary>
        UndoRedo     // An undo/redo event was performed, that "touched" this object in some way
    }
}
