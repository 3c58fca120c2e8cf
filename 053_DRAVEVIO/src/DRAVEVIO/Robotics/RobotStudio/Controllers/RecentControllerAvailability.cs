using RobotStudio.Services.RobApi;
using RobotStudio.Services.RobApi.Internal;

namespace DRAVEVIO.Robotics.RobotStudio.Controllers
{
    /// <summary>
    /// Represents the availability of a RecentController.
    /// </summary>
    public enum RecentControllerAvailability
    {
        /// <summary>
        /// The controller was found (but not connected)
        /// </summary>
        Found,
        /// <summary>
        /// The controller was not found.
        /// </summary>
        NotFound,
        /// <summary>
        /// The controller is already connected.
        /// </summary>
        Connected
    }
}
