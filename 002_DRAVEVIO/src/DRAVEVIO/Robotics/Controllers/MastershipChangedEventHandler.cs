namespace DRAVEVIO.Robotics.Controllers
{
    using System;

    /// <summary>Represents the method that handles a mastership changed event</summary>
    [Obsolete("No longer supported")]
    public delegate void MastershipChangedEventHandler(object sender, MastershipChangedEventArgs e);
} // namespace DRAVEVIO.Robotics.Controllers
