namespace DRAVEVIO.Robotics.RobotStudio {
    /// <summary>
    /// Represents the method that will handle the ProjectFileEvent raised when a project gets successfully oppened or closed.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e"></param>
    public delegate void ProjectFileEventHandler(object sender, ProjectFileEventArgs e);
}
