namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>Determines what aspect of the ProjectObject that has changed.</summary>
    public enum ProjectObjectChangeType
    {
        /// <summary>Children has changed.</summary>
        Children,
        /// <summary>Parent has changed.</summary>
        Parent,
        /// <summary>Transform has changed.</summary>
        Transform,
        /// <summary>Name has changed.</summary>
        Name,
        /// <summary>Some unknown value has changed.</summary>
        Other,
        /// <summary>
        /// Any value has changed.
        /// </summary>
        [System.Obsolete("Use UndoRedo instead")]
        Any,
        /// <summary>
        /// An undo or redo operation has been performed.
        /// </summary>
        UndoRedo = 5,
        /// <summary>
        /// Visibility changed.
        /// </summary>
        UIVisible
    }
}
