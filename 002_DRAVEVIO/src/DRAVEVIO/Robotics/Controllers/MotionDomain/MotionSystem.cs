using System;
using DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.MotionDomain
{
  /// <summary>
  /// Represents a motion system of a controller.
  /// </summary>
  public sealed class MotionSystem : SDKControllerBoundBase
  {
    #region internal members

    internal MotionSystem(Controller controller)
      : base(controller)
    {
    }

    #endregion //internal members

    #region properties

    /// <summary>
    /// Gets the active  mechanical unit of the system.
    /// </summary>
    /// <value></value>
    public MechanicalUnit ActiveMechanicalUnit
    {
      get
      {
        using (CurrentContext)
        {

          // Compared by reference: a new wrapper is made whenever the controller reports a
          // different active unit object.
          if (_active == null || (object)_active.InternalUnit != InternalController.Motion.ActiveMech)
          {
            _active = new MechanicalUnit(this.Controller, InternalController.Motion.ActiveMech);
          }
          return _active;
        }
      }
    }

    /// <summary>
    /// Gets the collection of mechanical units in this motion system.
    /// </summary>
    /// <value></value>
    public MechanicalUnitCollection MechanicalUnits
    {
      get
      {
        using (CurrentContext)
        {
          // The cache is dropped if any cached unit name is no longer on the controller; newly
          // added units alone do not trigger a rebuild.
          if (_units != null && !CheckPublicUnits())
          {
            _units = null;
          }

          if (_units == null)
          {
            _units = CreatePublicUnits();
          }
          return _units;
        }
      }
    }

    /// <summary>
    /// Gets or sets the speed ratio of the motion system (0-100) %.
    /// </summary>
    /// <value></value>
    public int SpeedRatio
    {
      get
      {
        using (CurrentContext)
        {
          return InternalController.Motion.SpeedRatio;
        }
      }
      set
      {
        // Range is 0 to 100 inclusive; out-of-range values throw before the controller is
        // contacted.
        if (value < 0 || value > 100)
        {
          throw new ArgumentOutOfRangeException();
        }
        using (CurrentContext)
        {
          InternalController.Motion.SpeedRatio = value;
        }
      }
    }

    #endregion //properties

    #region public events

    /// <summary>
    /// Occurs when [mech unit mode changed].
    /// </summary>
    public event EventHandler<MechUnitModeChangedEventArgs> MechUnitModeChanged
    {
      add
      {
        // Subscription goes through the controller's event server, which is passed this system as
        // the sender.
        using (CurrentContext)
        {
          InternalController.EventServer.SubscribeMechUnitModeChanged(this, value);
        }
      }
      remove
      {
        using (CurrentContext)
        {
          InternalController.EventServer.UnsubscribeMechUnitModeChanged(value);
        }
      }
    }

    #endregion //public events
    /// <summary>
    /// Checks the public units.
    /// </summary>
    /// <returns></returns>
    private bool CheckPublicUnits()
    {
      // Names are compared exactly; the result is true only if every cached unit is still present.
      foreach (MechanicalUnit unit in _units)
      {
        bool found = false;
        foreach (MechUnitInternal mech in InternalController.Motion.Units)
        {
          if (unit.Name == mech.Name)
          {
            found = true;
            break;
          }
        }
        if (!found)
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Creates the public units.
    /// </summary>
    /// <returns></returns>
    private MechanicalUnitCollection CreatePublicUnits()
    {
      MechanicalUnitCollection units = new MechanicalUnitCollection();
      foreach (MechUnitInternal mech in InternalController.Motion.Units)
      {
        units.Add(new MechanicalUnit(this.Controller, mech));
      }
      return units;
    }

    private MechanicalUnit _active;
    private MechanicalUnitCollection _units;
  }
}
