namespace Internal
{
    /// <summary>
    /// Contains task information.
    /// </summary>
    public struct TaskPanelItem
    {
        /// <summary>
        /// The name of the task.
        /// </summary>
        public string TskName;

        /// <summary>
        /// True if this is a motion task, otherwise the task is non motion.
        /// </summary>
        public bool MotionTsk;

        /// <summary>
        /// The state of the task.
        /// </summary>
        public TaskSelectionState state;
    }
}
