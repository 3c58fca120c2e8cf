namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// Represents the method that handles the event which occurs when a referenced project file
    /// was not found.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">Data associated with the event.</param>
    public delegate void ReferencedProjectFileNotFoundEventHandler(
      object sender, ReferencedProjectFileNotFoundEventArgs e);
}
