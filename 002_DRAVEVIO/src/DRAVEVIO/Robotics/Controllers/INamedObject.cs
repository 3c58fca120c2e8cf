namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// Defines an interface for objects with a string name.
    /// </summary>
    public interface INamedObject
    {
        /// <summary>
        /// Returns the name of this object.
        /// </summary>
        string Name { get; }
    }
} // namespace DRAVEVIO.Robotics.Controllers
