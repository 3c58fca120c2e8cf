namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// Represents an object that has a system ID representing its creation.
    /// This, this interface contains only one property called SystemId.
    /// </summary>
    public interface IHasSystemId
    {
        /// <summary>
        /// Gets a system ID for this object.
        /// </summary>
        string SystemId {get;}


    }
}
