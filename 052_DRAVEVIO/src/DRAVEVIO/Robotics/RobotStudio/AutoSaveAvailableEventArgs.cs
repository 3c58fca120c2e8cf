namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// Represents a delegate that handles when an auto-saved project is available.
    /// </summary>
    public delegate void AutoSaveAvailableEventHandler(
        object sender, AutoSaveAvailableEventArgs e);
}
