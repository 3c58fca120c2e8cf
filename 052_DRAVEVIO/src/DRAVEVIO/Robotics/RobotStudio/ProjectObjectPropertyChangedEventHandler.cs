namespace DRAVEVIO.Robotics.RobotStudio {
    /// <summary>
    /// This delegate defines an event handler on specific properties of ProjectObjects.
    /// </summary>
    public delegate void ProjectObjectPropertyChangedEventHandler(object sender, ProjectObjectPropertyChangedEventArgs e);
}
