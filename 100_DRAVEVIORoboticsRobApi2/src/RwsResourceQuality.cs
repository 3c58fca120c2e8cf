using System.Linq;

namespace DRAVEVIO.Robotics.RobApi2
{
    /// <summary>
    /// Good is first, so a default value means good quality.
    /// </summary>
    internal enum RwsResourceQuality
    {
        /// <summary>
        /// The resource value shown is good (receieved from controller)
        /// </summary>
        Good,

        /// <summary>
        /// The resource value might be stale (failed retreiving from controller)
        /// </summary>
        Unavailable,

        /// <summary>
        /// The resource should not exists on the controller (404)
        /// </summary>
        NonExistent
    }
}
