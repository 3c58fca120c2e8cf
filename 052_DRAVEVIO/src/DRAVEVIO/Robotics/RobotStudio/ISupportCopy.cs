namespace DRAVEVIO.Robotics.RobotStudio {
    /// <summary>
    /// ISupportCopy interface.
    /// </summary>
    public interface ISupportCopy {
        /// <summary>
        /// Copy of object.
        /// </summary>
        /// <returns></returns>
        ProjectObject Copy();
    }
}
