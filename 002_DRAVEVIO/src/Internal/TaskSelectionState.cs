namespace Internal
{
    /// <summary>
    /// Task State enumeration.
    /// </summary>
    public enum TaskSelectionState
    {
        /// <summary>
        /// The task is on.
        /// </summary>
        TaskSelectionStateOn,

        /// <summary>
        /// The task is off.
        /// </summary>
        TaskSelectionStateOff,

        /// <summary>
        /// The task state is not applicable.
        /// </summary>
        TaskSelectionStateNA,
    }
}
