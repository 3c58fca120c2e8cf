using DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.MotionDomain
{
  /// <summary>
  /// Represents the workobject component of a mechanical unit.
  /// </summary>
  public class WorkObject : MechanicalUnitRapidData
  {
    #region constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkObject"/> class.
    /// </summary>
    /// <param name="unit">The unit.</param>
    /// <param name="name">The name.</param>
    public WorkObject(MechanicalUnit unit, string name)
      : base(unit, name)
    {
    }
    #endregion constructor
  }
}
