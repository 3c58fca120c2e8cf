using System;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.Robotics.Internal
{
    /// <summary>
    /// This enum defines the selection state of a task.
    /// Note that only normal user tasks that do not require edit mode
    /// to be run may have their state set, and only if the task panel isn't
    /// showing a derived task selection (i.e. always selected when the bases are
    /// selected).
    /// </summary>
    public enum TaskSelectionState
    {
        /// <summary>
        /// The task is selected.
        /// </summary>
        TaskSelectionStateOn = 0,

        /// <summary>
        /// The task is unselected.
        /// </summary>
        TaskSelectionStateOff,

        /// <summary>
        /// The task state isn't user controllable.
        /// </summary>
        TaskSelectionStateNA
    }

    /// <summary>
    /// This struct defines a single task in the task panel.
    /// </summary>
    public struct TaskPanelItem
    {
        /// <summary>
        /// The name of the task.
        /// </summary>
        public String TskName;

        /// <summary>
        /// Set to "true" for all MotionTasks. This flag governs if the controller
        /// can be started or not, according to one limitation imposed by the controller
        /// SW that requires at least one MotionTask to be selected
        /// </summary>
        public bool MotionTsk;

        /// <summary>
        /// The task selection state.
        /// </summary>
        public TaskSelectionState state;
    }
}
