using System;

namespace DRAVEVIO.Robotics.Controllers.MotionDomain
{
  /// <summary>
  /// Represents the warning level of the mechanical unit.
  /// </summary>
  [Serializable]
  public class MechanicalUnitWarningLevel : ServiceInfo
  {
    /// <summary>
    /// Gets or sets the gearbox service  warning level.
    /// </summary>
    public int GearboxService
    {
      get { return _gearbox; }
      set
      {
        DemandWriteAccess();
        _gearbox = value;
      }
    }

    /// <summary>
    /// Gets or sets the calender time service warning level.
    /// </summary>
    public int CalenderService
    {
      get { return _calender; }
      set
      {
        DemandWriteAccess();
        _calender = value;
      }
    }

    /// <summary>
    /// Gets or sets the production time service warning level.
    /// </summary>
    public int ProductionService
    {
      get { return _production; }
      set
      {
        DemandWriteAccess();
        _production = value;
      }
    }

    #region private members
    private int _calender;
    private int _production;
    private int _gearbox;
    #endregion private members
  }
}
