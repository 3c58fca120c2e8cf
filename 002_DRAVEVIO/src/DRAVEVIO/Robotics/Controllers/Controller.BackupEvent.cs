using System;

namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// Represents the method that will handle a backup event from a controller.
    /// </summary>
    /// <param name="sender">The controller that originated the event.</param>
    /// <param name="e">The information associated with the event.</param>
    [Obsolete]
    public delegate void BackupEventHandler(object sender, BackupEventArgs e);
}
