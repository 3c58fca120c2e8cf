using RobotStudio.API.Internal;
namespace DRAVEVIO.Robotics.RobotStudio
{
	/// <summary>
    /// API for internal use
    /// </summary>
	public static class CoreApiServices
	{
		/// <summary>
		/// Service for Persisting and restoring core API state
		/// </summary>
        public static IApiSavedStateServices SavedState { get; set; }
	}
}
