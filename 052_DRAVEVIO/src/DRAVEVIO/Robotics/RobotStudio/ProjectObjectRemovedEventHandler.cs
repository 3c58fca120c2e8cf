namespace DRAVEVIO.Robotics.RobotStudio {
    /// <summary>
    /// Represents the method that will handle the ProjectObjectRemoved raised when a ProjectObject gets removed from the Project's object tree.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e"></param>
    public delegate void ProjectObjectRemovedEventHandler(object sender, ProjectObjectRemovedEventArgs e);
}
