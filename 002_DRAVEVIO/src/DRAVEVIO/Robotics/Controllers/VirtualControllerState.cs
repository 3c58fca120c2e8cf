namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// Specifies the current state of a virtual controller.
    /// </summary>
    public enum VirtualControllerState
    {
        /// <summary>The state couldn't be retrieved.</summary>
        Unknown = 0,
        /// <summary>The controller is starting.</summary>
        Starting = 1,
        /// <summary>The controller has been started.</summary>
        Started = 2,
        /// <summary>The controller has been stopped.</summary>
        Stopped = 3
    }
}
