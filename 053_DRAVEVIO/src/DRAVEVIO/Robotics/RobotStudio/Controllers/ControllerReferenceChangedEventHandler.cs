using RobotStudio.Services.RobApi;
using RobotStudio.Services.RobApi.Internal;


namespace DRAVEVIO.Robotics.RobotStudio.Controllers
{
    /// <summary>
    /// Represents the method that will handle the ControllerAdded and ControllerRemoved events.
    /// </summary>
    /// <param name="sender">The sender of the event</param>
    /// <param name="e">Event data</param>
    public delegate void ControllerReferenceChangedEventHandler(object sender, ControllerReferenceChangedEventArgs e);
}
