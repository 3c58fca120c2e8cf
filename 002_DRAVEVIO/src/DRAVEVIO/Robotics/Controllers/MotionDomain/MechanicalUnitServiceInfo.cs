using System.Threading;
using System;

namespace DRAVEVIO.Robotics.Controllers.MotionDomain
{
  /// <summary>
  /// Represents service information for a mechanical unit.
  /// </summary>
  [Serializable]
  public class MechanicalUnitServiceInfo : ServiceInfo
  {
    #region members and constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="MechanicalUnitServiceInfo"/> class.
    /// </summary>
    public MechanicalUnitServiceInfo()
    {
    }
    #endregion members and constructors

    #region properties
    /// <summary>
    /// <para>Gets or sets the calendar time elapsed since last time revision info .</para>
    /// </summary>
    /// <value>The elapsed calender time since last service.</value>
    public TimeSpan ElapsedCalenderTimeSinceLastService
    {
      get
      {
        return _elapsedSinceLastServiceCal;
      }
      set
      {
        DemandWriteAccess();
        _elapsedSinceLastServiceCal = value;
      }
    }


    /// <summary>
    /// <para>Gets or sets the elapsed production time.</para>
    /// </summary>
    /// <value>The production time elapsed.</value>
    public TimeSpan ElapsedProductionTime
    {
      get
      {
        return _elapsedProductionTime;
      }
      set
      {
        DemandWriteAccess();
        _elapsedProductionTime = value;
      }
    }

    /// <summary>
    /// Gets or sets the elapsed production time since last service.
    /// <para>Gets or sets the production time elapsed since last service time.</para>
    /// </summary>
    /// <value>The elapsed production time since last service.</value>
    public TimeSpan ElapsedProductionTimeSinceLastService
    {
      get
      {
        return _elapsedSinceLastServiceProd;
      }
      set
      {
        DemandWriteAccess();
        _elapsedSinceLastServiceProd = value;
      }
    }

    /// <summary>
    /// <para> Gets empty value object.</para>
    /// </summary>
    /// <value>The empty value.</value>
    public static MechanicalUnitServiceInfo Empty
    {
      get
      {
        if (_empty == null)
        {
          var info = new MechanicalUnitServiceInfo();
          info.SetReadOnly();
          // If two threads race here, only the first instance is stored and both return that same
          // one.
          Interlocked.CompareExchange(ref _empty, info, null);
        }
        return _empty;
      }
    }


    /// <summary>
    /// Gets or sets the last start datetime of the mechanical unit.
    /// </summary>
    /// <value>The last start datetime.</value>
    public DateTime LastStart
    {
      get
      {
        return _lastStart;
      }
      set
      {
        DemandWriteAccess();
        _lastStart = value;
      }
    }

    /// <summary>
    /// Gets or sets the service interval.
    /// </summary>
    /// <value>The service interval.</value>
    public MechanicalUnitServiceInterval ServiceInterval
    {
      get
      {
        return _serviceInterval;
      }
      set
      {
        DemandWriteAccess();
        _serviceInterval = value;
      }
    }

    /// <summary>
    /// Gets or sets the warning level.
    /// </summary>
    /// <value>The warning level.</value>
    public MechanicalUnitWarningLevel WarningLevel
    {
      get
      {
        return _warningLevel;
      }
      set
      {
        DemandWriteAccess();
        _warningLevel = value;
      }
    }
    #endregion properties

    #region internal method
    /// <summary>
    /// Set instance attributes to readonly
    /// </summary>
    internal override void SetReadOnly()
    {
      // The nested interval and warning level are frozen too, so Empty cannot be changed through
      // its child objects.
      if (_serviceInterval != null)
        _serviceInterval.SetReadOnly();

      if (_warningLevel != null)
        _warningLevel.SetReadOnly();

      base.SetReadOnly();
    }
    #endregion internal method

    #region private members
    private static MechanicalUnitServiceInfo _empty;
    private DateTime _lastStart;
    private MechanicalUnitServiceInterval _serviceInterval;
    private MechanicalUnitWarningLevel _warningLevel;
    private TimeSpan _elapsedSinceLastServiceCal;
    private TimeSpan _elapsedSinceLastServiceProd;
    private TimeSpan _elapsedProductionTime;
    #endregion private members//
  }
}
