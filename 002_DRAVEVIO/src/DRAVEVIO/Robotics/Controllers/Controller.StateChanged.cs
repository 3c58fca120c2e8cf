using System;

namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// Represents the method that will handle the controller's state.
    /// </summary>
    /// <param name="sender">The controller that originated the event.</param>
    /// <param name="e">The information associated with the event.</param>
    [Obsolete]
    public delegate void StateChangedEventHandler(object sender, StateChangedEventArgs e);
}
