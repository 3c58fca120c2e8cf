using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.MotionDomain
{
  /// <summary>
  /// Represents a single mechanical unit of the motion system.
  /// </summary>
  public class MechanicalUnit : SDKControllerBoundBase
  {
    #region internal members
    internal MechanicalUnit(Controller ctrl, MechUnitInternal unit)
      : base(ctrl, unit.Name)
    {
      _unit = unit;
    }
    #endregion internal members

    #region methods

    /// <summary>
    /// Returns true if the mechanical unit is calibrated or synchronized; else false.
    /// </summary>
    public bool IsCalibrated
    {
      get
      {
        // Each read goes to the controller; the value is not cached.
        using (CurrentContext)
        {
          return _unit.IsCalibrated;
        }
      }
    }

    /// <summary>
    /// Returns the model of the mechanical unit.
    /// </summary>
    public string Model
    {
      get
      {
        using (CurrentContext)
        {
          return _unit.Model;
        }
      }
    }

    /// <summary>
    /// Returns the number of axes contained in the mechanical unit.
    /// </summary>
    public int NumberOfAxes
    {
      get
      {
        using (CurrentContext)
        {
          return _unit.NumberOfAxes;
        }
      }
    }

    /// <summary>
    /// Returns the payload associated with the mechanical unit.
    /// </summary>
    public PayLoad PayLoad
    {
      get
      {
        using (CurrentContext)
        {
          string name = _unit.PayLoad;
          // The payload wrapper is rebuilt only when the controller reports a different name, so
          // repeated reads keep the same object and its cached symbol.
          if (_payload == null || _payload.Name != name)
          {
            _payload = new PayLoad(this, name);
          }
        }
        return _payload;
      }
    }

    /// <summary>
    /// Returns the serial number of the mechanical unit.
    /// </summary>
    public string SerialNumber
    {
      get
      {
        using (CurrentContext)
        {
          return _unit.SerialNumber;
        }
      }
    }

    /// <summary>
    /// Returns the service interval information of this mechanical unit.
    /// </summary>
    public MechanicalUnitServiceInfo ServiceInfo
    {
      get
      {
        MechanicalUnitServiceInfo info;
        // A virtual controller never queries service data and always returns the shared read-only
        // Empty object.
        if (!_controller.IsVirtual)
        {
          using (CurrentContext)
          {
            info = _unit.GetServiceInfo();
          }
        }
        else
        {
          return MechanicalUnitServiceInfo.Empty;
        }
        return info;
      }
    }


    /// <summary>
    /// Returns the rapid task variable associated with the mechanical unit.
    /// </summary>
    public DRAVEVIO.Robotics.Controllers.RapidDomain.Task Task
    {
      get
      {
        using (CurrentContext)
        {
          string name = _unit.Task;
          // The task is re-fetched only when the unit's task name changes.
          if (_task == null || _task.Name != name)
          {
            _task = Controller.Rapid.GetTask(name);
          }
          return _task;
        }
      }
    }

    /// <summary>
    /// Returns the tool associated with the mechanical unit.
    /// </summary>
    public Tool Tool
    {
      get
      {
        using (CurrentContext)
        {
          string name = _unit.Tool;
          // Same name-keyed cache as the payload: a new Tool object is made only after the active
          // tool name changes.
          if (_tool == null || _tool.Name != name)
          {
            _tool = new Tool(this, name);
          }

          return _tool;
        }
      }
    }

    /// <summary>
    /// Returns the type of the mechanical unit.
    /// </summary>
    public MechanicalUnitType Type
    {
      get
      {
        using (CurrentContext)
        {
          return _unit.Type;
        }
      }
    }

    /// <summary>
    /// Returns the work object associated with the mechanical unit.
    /// </summary>
    public WorkObject WorkObject
    {
      get
      {
        using (CurrentContext)
        {
          string name = _unit.WorkObject;
          if (_workObject == null || _workObject.Name != name)
          {
            _workObject = new WorkObject(this, name);
          }
          return _workObject;
        }
      }
    }

    /// <summary>
    /// Returns the drive module number the mechanical unit belongs to.
    /// </summary>
    public int DriveModule
    {
      get
      {
        using (CurrentContext)
        {
          return _unit.DriveModule;
        }
      }
    }

    /// <summary>
    /// Returns the current position of this mechanical unit in joint space.
    /// </summary>
    /// <returns>Current JointTarget position</returns>
    public JointTarget GetPosition()
    {
      using (CurrentContext)
      {
        // A TCP robot puts its joint values in the robot axes; any other unit type puts them in
        // the external axes.
        if (_unit.Type == MechanicalUnitType.TcpRobot)
        {
          return new JointTarget(new RobJoint(_unit.Joints), ExtJoint.Empty);
        }
        return new JointTarget(RobJoint.Empty, new ExtJoint(_unit.Joints));
      }
    }

    /// <summary>
    /// Returns the current position of this mechanical unit in the specified coordinate system.
    /// </summary>
    /// <param name="coordinateSystem">The coordinate system in which to return the current position.</param>
    /// <returns></returns>
    public RobTarget GetPosition(CoordinateSystemType coordinateSystem)
    {
      using (CurrentContext)
      {
        return _unit.GetCurrentTarget(coordinateSystem);
      }
    }

    /// <summary>
    /// Fine calibrates the specified robot axis.
    /// </summary>
    /// <param name="axis">The robot axis (1 through 6/9) to fine calibrate.</param>
    public void FineCalibrate(int axis)
    {

      // Axis numbers start at 1.
      if (axis < 1) new System.ArgumentOutOfRangeException();
      using (CurrentContext)
      {
        _unit.FineCalibrate(axis);
      }
    }

    /// <summary>
    /// Sets the revolution counter to zero for the specified axis(in degrees).
    /// </summary>
    /// <param name="axis">The robot axis (1 through 6/9) to fine calibrate.</param>
    public void SetRevolutionCounter(int axis)
    {
      if (axis < 1) new System.ArgumentOutOfRangeException();
      using (CurrentContext)
      {
        _unit.SetRevolutionCounter(axis);
      }
    }

    /// <summary>
    /// Returns the status of the mechanical unit.
    /// </summary>
    /// <returns></returns>
    public MechanicalUnitStatus GetMechanicalUnitStatus()
    {
      using (CurrentContext)
      {
        return _unit.GetMechanicalUnitStatus();
      }
    }

    /// <summary>
    /// Returns the status of a particular axis of the mechanical unit.
    /// </summary>
    /// <param name="axis">Integer identifying axis</param>
    /// <returns></returns>
    public MechanicalUnitStatus GetSingleAxisStatus(int axis)
    {
      if (axis < 1) new System.ArgumentOutOfRangeException();
      using (CurrentContext)
      {
        return _unit.GetSingleAxisStatus(axis);
      }
    }

    #endregion //methods

    #region internals
    internal MechUnitInternal InternalUnit { get { return _unit; } }
    #endregion internals

    #region private members
    private PayLoad _payload;
    private RapidDomain.Task _task;
    private Tool _tool;
    private MechUnitInternal _unit;
    private WorkObject _workObject;
    #endregion private members//
  }
}
