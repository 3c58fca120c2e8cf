using RobotStudio.Services.RobApi;

namespace DRAVEVIO.Robotics.RobotStudio.Controllers
{
    /// <summary>The different types of controllers</summary>
    public enum ControllerType
    {
        /// <summary>
        /// Station controller
        /// </summary>
        StationVC = 0,
        /// <summary>
        /// Virtual controller
        /// </summary>
        VC = 1,
        /// <summary>
        /// Solid RC
        /// </summary>
        RC = 2,
        /// <summary>
        /// Virtual project controller
        /// </summary>
        [System.Obsolete]
        ProjectVC = 3
    }
}
