namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// Represents a method that handles the LogMessageActivated event generated
    /// by the ApplicationLogger instance.
    /// </summary>
    public delegate void LogMessageActivatedEventHandler(object sender, LogMessageActivatedEventArgs e);
}
