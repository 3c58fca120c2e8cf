using DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.MotionDomain
{
  /// <summary>
  /// Represents the payload component of a mechanical unit.
  /// </summary>
  public class PayLoad : MechanicalUnitRapidData
  {
    #region constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="PayLoad"/> class.
    /// </summary>
    /// <param name="unit">The unit.</param>
    /// <param name="name">The name.</param>
    public PayLoad(MechanicalUnit unit, string name)
      : base(unit, name)
    {
    }
    #endregion constructors
  }
}
