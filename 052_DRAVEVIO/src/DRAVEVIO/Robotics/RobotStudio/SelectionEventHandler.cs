namespace DRAVEVIO.Robotics.RobotStudio {
    /// <summary>
    /// Represents the method that will handle the SelectionChanged event raised when an item is added or removed to a collection.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">A SelectionEventArgs that contains the event data.</param>
    public delegate void SelectionEventHandler(object sender, SelectionEventArgs e);
}
