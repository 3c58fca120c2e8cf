namespace DRAVEVIO.Robotics.RobotStudio {
    /// <summary>
    /// Represents the method that will handle the CollectionChanged event raised when an item is added or removed to a collection.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">A CollectionChangedEventArgs that contains the event data.</param>
    public delegate void CollectionChangedEventHandler(object sender, CollectionChangedEventArgs e);
}
