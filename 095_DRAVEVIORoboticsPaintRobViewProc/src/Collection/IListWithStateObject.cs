namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Collection
{
    /// <summary>
    /// An item that tracks its own edit state so that changes can be committed or undone.
    /// </summary>
    public interface IListWithStateObject
    {
        /// <summary>
        /// An Identifier for the object
        /// This key must not be changed on Set, Clear or Restore
        /// </summary>
        object StateObjectKey { get; }
        /// <summary>
        /// Gets the state of the object, unchanged, changed or New.
        /// </summary>
        /// <value>The state.</value>
        ListWithStateObjectStates State { get; }
        /// <summary>
        /// Lets the owner mark the item, for example as New after adding or Removed before
        /// deleting.
        /// </summary>
        void SetState(ListWithStateObjectStates state);
        /// <summary>
        /// Copies another item's values into this one; the StateObjectKey must stay the same.
        /// </summary>
        void SetValue(IListWithStateObject value);
        void Restore();

        /// <summary>
        /// Compares values only, not identity or state.
        /// </summary>
        bool CompareValues(IListWithStateObject value);

    }

    public enum ListWithStateObjectStates
    {
        Unchanged,
        Changed,
        New,
        Removed
    }
}
