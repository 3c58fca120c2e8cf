namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// Represents the method that will handle the ProjectObjectChangedEvent raised
    /// when a ProjectObject in the Project's object tree has changed, for further
    /// details see ProjectObjectChangeType
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e"></param>
    public delegate void ProjectObjectChangedEventHandler(object sender, ProjectObjectChangedEventArgs e);
}
