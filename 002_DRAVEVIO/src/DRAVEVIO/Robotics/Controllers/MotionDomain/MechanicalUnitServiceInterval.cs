using System;

namespace DRAVEVIO.Robotics.Controllers.MotionDomain
{
  /// <summary>
  /// Represents the service interval for a mechanical unit.
  /// </summary>
  [Serializable]
  public class MechanicalUnitServiceInterval : ServiceInfo
  {
    #region constructors
    /// <summary>
    /// Initializes a default instance of <see cref="MechanicalUnitServiceInterval"/>.
    /// </summary>
    public MechanicalUnitServiceInterval()
      : this(TimeSpan.Zero, TimeSpan.Zero)
    {
    }

    /// <summary>
    /// Initializes an instance of <see cref="MechanicalUnitServiceInterval"/>.
    /// </summary>
    /// <param name="calender">The calender time interval in days.</param>
    /// <param name="production">The production interval in days.</param>
    public MechanicalUnitServiceInterval(TimeSpan calender, TimeSpan production)
    {
      _calenderTime = calender;
      _productionTime = production;
    }
    #endregion constructors

    #region members
    /// <summary>
    /// Gets or sets the calender time production service interval in days.
    /// </summary>
    public TimeSpan CalenderTime
    {
      get
      {
        return _calenderTime;
      }
      set
      {
        DemandWriteAccess();
        _calenderTime = value;
      }
    }


    /// <summary>
    /// Gets or sets the production time service interval in days.
    /// </summary>
    public TimeSpan ProductionTime
    {
      get
      {
        return _productionTime;
      }
      set
      {
        DemandWriteAccess();
        _productionTime = value;
      }
    }
    #endregion members

    #region private members
    private TimeSpan _calenderTime;
    private TimeSpan _productionTime;
    #endregion private members
  }
}
