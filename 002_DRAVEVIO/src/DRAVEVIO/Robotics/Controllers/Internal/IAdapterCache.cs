namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using DRAVEVIO.Robotics.Internal;

    /// <summary>
    /// Defines methods for accessing controller and domain specific adapters.
    /// </summary>
    public interface IAdapterCache
    {
        /// <summary>
        /// Gets the general controller adapter.
        /// </summary>
        IControllerAdapter Controller
        {
            // Read-only; the cache supplies the adapter.
            get;
        }
    }
}
