namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// Represents the method that handles the event occurs when a referenced project file
    /// is different from what was expected.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">Data associated with the event.</param>
    public delegate void ReferencedProjectFileNotSameEventHandler(
      object sender, ReferencedProjectFileNotSameEventArgs e);
}
