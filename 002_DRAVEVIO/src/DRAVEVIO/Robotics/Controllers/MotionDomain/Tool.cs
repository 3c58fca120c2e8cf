using DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.MotionDomain
{
  /// <summary>
  /// Represents the tool component of a mechanical unit.
  /// </summary>
  public class Tool : MechanicalUnitRapidData
  {
    #region constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="Tool"/> class.
    /// </summary>
    /// <param name="unit">The unit.</param>
    /// <param name="name">The name.</param>
    public Tool(MechanicalUnit unit, string name)
      : base(unit, name)
    {
    }
    #endregion constructors
  }
}
