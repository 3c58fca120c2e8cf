using DRAVEVIO.Robotics.RobotStudio;

namespace RobotStudio.API.Core
{
    /// <summary>
    /// Interface defining an undo change. 
    /// </summary>
    public interface IUndoChange
    {
        /// <summary>
        /// Called to undo the change.
        /// </summary>
        void Undo();
        /// <summary>
        /// Called to redo the change.
        /// </summary>
        void Redo();
        /// <summary>
        /// Called when closed. Maybe serialized at this state, it will not be
        /// further appended/changed.
        /// </summary>
        void OnCloseDeltaState();
        /// <summary>
        /// Called when reopened, i.e an undo has been performed and selected as the next
        /// current DeltaState.
        /// </summary>
        void OnReopenDeltaState();
    }
}
