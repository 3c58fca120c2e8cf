namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// Specifies the file format for the recorder.
    /// </summary>
    public enum ScreenRecorderFileFormat
    {
        /// <summary>
        /// Specifies that the file should be in Audio Video Interleave format.
        /// </summary>
        Avi,
        /// <summary>
        /// Specifies that the file should be in Windows Media Video format.
        /// </summary>
        Wmv,
        /// <summary>
        /// Specifies that the file should be in MPEG-4 Video format.
        /// </summary>
        Mp4
    }
}
