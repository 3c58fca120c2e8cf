namespace DRAVEVIO.Robotics.RobotStudio {
    /// <summary>
    /// Represents the method that will handle the ProjectFileLocked raised when an attempt to open a read-only project file has been made.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e"></param>
    public delegate void ProjectFileLockedEventHandler(object sender, ProjectFileLockedEventArgs e);
}
