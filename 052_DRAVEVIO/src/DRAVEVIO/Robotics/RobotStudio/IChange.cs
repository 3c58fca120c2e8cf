namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// To define a change that can be added to the undo stack. 
    /// </summary>
    public interface IChange
    {
        /// <summary>
        /// To undo this change.
        /// </summary>
        void Undo();
        /// <summary>
        /// To redo this change.
        /// </summary>
        void Redo();
    }
}
