namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// Defines the mastership policies available in <see cref="Controller"/>.
    /// </summary>
    public enum ControllerMastershipPolicy
    {
        /// <summary>
        /// Specifies that the mastership policy is manual.
        /// </summary>
        Manual,

        /// <summary>
        /// Specifies that the mastership policy is automatic.
        /// </summary>
        Automatic,
    }
} // namespace DRAVEVIO.Robotics.Controllers
