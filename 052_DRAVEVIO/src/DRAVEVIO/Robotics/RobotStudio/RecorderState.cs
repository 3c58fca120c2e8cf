namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// Defines the state of the screen recorder.
    /// </summary>
    public enum RecorderState
    {
        /// <summary>
        /// Screen recording is in progress.
        /// </summary>
        Recording,
        /// <summary>
        /// Screen recording is paused.
        /// </summary>
        Paused,
        /// <summary>
        /// Screen recording has stopped or not started.
        /// </summary>
        Stopped


    }
}
