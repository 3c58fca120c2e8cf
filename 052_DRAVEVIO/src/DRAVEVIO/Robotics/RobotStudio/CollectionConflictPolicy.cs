namespace DRAVEVIO.Robotics.RobotStudio {
    /// <summary>
    /// Specifies a conflict policy on collection when two ProjectObjects are added with the same Name
    /// </summary>
    public enum CollectionConflictPolicy {
        /// <summary>
        /// Keep both items in the collection, might give two KeyedItems with the same Key
        /// </summary>
        KeepBoth,
        /// <summary>
        /// Replaces the existing item
        /// </summary>
        ReplaceExisting,
        /// <summary>
        /// Keeps the existing item and discards the new one.
        /// </summary>
        KeepExisting,
        /// <summary>
        /// Aborts the adding of the new item and throws a CollectionConflictException
        /// </summary>
        ThrowException
    }
}
