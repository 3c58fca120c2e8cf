namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// Represents a delegate that can be used to obtain progress from a long operation.
    /// </summary>
    /// <param name="progress">
    /// The current progress of the operation, a value between 0.0 and 1.0
    /// </param>
    public delegate void ProgressNotification(double progress);
}
