namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// Defines the priority of event delivery.
    /// </summary>
    public enum EventPriority
    {
        /// <summary>
        /// Specifies a normal priority.
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Specifies a high priority.
        /// </summary>
        High = -2,
    }
} // namespace DRAVEVIO.Robotics.Controllers
