using System;
using DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.MotionDomain
{
  /// <summary>
  /// Holds the event data for a mechanical unit mode changed event.
  /// </summary>
  public class MechUnitModeChangedEventArgs : EventArgs
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="MechUnitModeChangedEventArgs"/> class.
    /// </summary>
    public MechUnitModeChangedEventArgs()
    {
    }
  }
}
