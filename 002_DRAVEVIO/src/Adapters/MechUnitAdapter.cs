/*
 * Exposes one mechanical unit, named by the last segment of the adapter's url, through the Motion
 * service of the controller connection. Each property and method makes a blocking call using
 * Result or Wait, and wraps any exception with ExceptionManager.Create. Raw RobApi values are
 * reshaped here: status enums go through MapMechanicalUnitStatus, joint and Cartesian records are
 * flattened into float arrays, and the unit type is returned as a plain int.
 */
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.Internal;
using RobotStudio.Services.RobApi;
using System;
using DRAVEVIO.Robotics;

namespace Adapters
{
  internal class MechUnitAdapter : Adapter
  {
    #region Constructor
    internal MechUnitAdapter(ControllerInternal ctrl, Url url) : base(ctrl, url) { }
    #endregion

    #region Properties
    /// <summary>
    /// True only when the controller reports Synchronized. Every other status, such as
    /// NotCalibrated or Undefined, yields false; use GetMechanicalUnitStatus for the detailed
    /// value.
    /// </summary>
    public bool IsCalibrated
    {
      get
      {
        try
        {
          return Connection.Motion.GetMechUnitStatus(_url.LastPartAsName).Result == RobMechUnitStatus.Synchronized;
        }
        catch (Exception e)
        {
          throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
        }
      }
    }

    public int NoOfAxes
    {
      get
      {
        try
        {
          return Connection.Motion.GetNoOfAxes(_url.LastPartAsName).Result;
        }
        catch (Exception e)
        {
          throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
        }
      }
    }

    public string Task
    {
      get
      {
        try
        {
          return Connection.Motion.GetTask(_url.LastPartAsName).Result;
        }
        catch (Exception e)
        {
          throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
        }
      }
    }

    public int Type
    {
      get
      {
        try
        {
          // The RobApi type enum is cast to its underlying integer, so callers compare against
          // numeric values.
          return (int)Connection.Motion.GetMechUnitType(_url.LastPartAsName).Result;
        }
        catch (Exception e)
        {
          throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
        }
      }
    }

    public string Tool
    {
      get
      {
        try
        {
          return Connection.Motion.GetTool(_url.LastPartAsName).Result;
        }
        catch (Exception e)
        {
          throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
        }
      }
    }

    public string WorkObject
    {
      get
      {
        try
        {
          return Connection.Motion.GetWorkObject(_url.LastPartAsName).Result;
        }
        catch (Exception e)
        {
          throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
        }
      }
    }

    /// <summary>
    /// Gets the joint values for this mechanical unit as (single) float array.
    /// </summary>
    public float[] Joints
    {
      get
      {
        try
        {
          // Only the six robot axes in robax are copied, in order rax_1 to rax_6. The result
          // always has length 6, whatever NoOfAxes reports.
          RobTypeJoint jnt = Connection.Motion.GetJointValues(_url.LastPartAsName).Result.robax;
          return new float[] { jnt.rax_1, jnt.rax_2, jnt.rax_3, jnt.rax_4, jnt.rax_5, jnt.rax_6 };
        }
        catch (Exception e)
        {
          throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
        }
      }
    }


    public string PayLoad
    {
      get
      {
        try
        {
          return Connection.Motion.GetPayLoad(_url.LastPartAsName).Result;
        }
        catch (Exception e)
        {
          throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
        }
      }
    }
    #endregion

    #region Method Calls
    /// <summary>
    /// Get the Cartesian values for this mechanical unit
    /// Position or orientation as (single) float array
    /// </summary>
    /// <param name="coordinate">one of CoordinateEnum: Base, World, Object, Tool, Wobj</param>
    /// <returns>Position or orientation as (single) float array</returns> 
    public float[] GetCartesianValues(int coordinate)
    {
      // Delegates to the three-argument overload with null tool and work object names.
      return GetCartesianValues(null, null, coordinate);
    }

    /// <summary>
    /// Get the Cartesian values for this mechanical unit
    /// Position or orientation as (single) float array
    /// </summary>
    /// <param name="tool">tool</param>
    /// <param name="wobj">work object coordinate system</param>
    /// <param name="coordinate">one of CoordinateEnum: World, Object, Tool, Wobj</param>
    /// <returns>Position or orientation as (single) float array</returns>
    public float[] GetCartesianValues(string tool, string wobj, int coordinate)
    {
      try
      {
        // The int is cast to RobCoordSystem without a range check, so any value reaches the
        // controller call.
        return ToArray(Connection.Motion.GetCartesianPosition(_url.LastPartAsName, tool, wobj, (RobCoordSystem)coordinate, false).Result);
      }
      catch (Exception e)
      {
        throw ExceptionManager.Create(e);
      }
    }

    /// <summary>
    /// axis is passed through unchanged, and the call blocks until the controller task completes.
    /// </summary>
    public void FineCalibrate(int axis)
    {
      try
      {
        Connection.Motion.FineCalibrate(_url.LastPartAsName, axis).Wait();
      }
      catch (Exception e)
      {
        throw ExceptionManager.Create(e);
      }
    }

    public void SetRevolutionCounter(int axis)
    {
      try
      {
        Connection.Motion.SetRevCounter(_url.LastPartAsName, axis).Wait();
      }
      catch (Exception e)
      {
        throw ExceptionManager.Create(e);
      }
    }

    public MechanicalUnitStatus GetMechanicalUnitStatus()
    {
      try
      {
        var stat = Connection.Motion.GetMechUnitStatus(_url.LastPartAsName).Result;
        return MapMechanicalUnitStatus(stat);
      }
      catch (Exception e)
      {
        throw ExceptionManager.Create(e);
      }
    }
    /// <summary>
    /// Uses the same mapping as the whole-unit status, so a single axis reports the same set of
    /// MechanicalUnitStatus values.
    /// </summary>
    public MechanicalUnitStatus GetSingleAxisStatus(int axis)
    {
      try
      {
        var stat = Connection.Motion.GetSingleAxisStatus(_url.LastPartAsName, axis).Result;
        return MapMechanicalUnitStatus(stat);
      }
      catch (Exception e)
      {
        throw ExceptionManager.Create(e);
      }
    }
    #endregion
    #region Static Methods
    /// <summary>
    /// Layout of the 11-element result: indices 0-2 hold translation x, y, z; 3-6 hold quaternion
    /// q1 to q4; 7-10 hold configuration cf1, cf4, cf6, cfx.
    /// </summary>
    static float[] ToArray(RobTarget cart)
    {
      return new float[] { cart.trans.x, cart.trans.y, cart.trans.z, cart.rot.q1, cart.rot.q2, cart.rot.q3, cart.rot.q4,
        cart.robconf.cf1, cart.robconf.cf4, cart.robconf.cf6, cart.robconf.cfx };
    }
    #endregion
    #region Private Methods

    /// <summary>
    /// NotAMSSynchronized and NotSMSSynchronized both become NotSynchronized, so callers cannot
    /// tell them apart. Any value without a case, like the initial value, ends as Undefined.
    /// </summary>
    private MechanicalUnitStatus MapMechanicalUnitStatus(RobMechUnitStatus rstaus)
    {
      MechanicalUnitStatus status = MechanicalUnitStatus.Undefined;

      switch (rstaus)
      {
        case RobMechUnitStatus.Undefined:
          status = MechanicalUnitStatus.Undefined;
          break;

        case RobMechUnitStatus.Synchronized:
          status = MechanicalUnitStatus.Synchronized;
          break;

        case RobMechUnitStatus.NotAMSSynchronized:
        case RobMechUnitStatus.NotSMSSynchronized:
          status = MechanicalUnitStatus.NotSynchronized;
          break;

        case RobMechUnitStatus.NotCalibrated:
          status = MechanicalUnitStatus.NotCalibrated;
          break;
        case RobMechUnitStatus.NotCommutated:
          status = MechanicalUnitStatus.NotCommutated;
          break;
        case RobMechUnitStatus.Initiated:
          status = MechanicalUnitStatus.Initiated;
          break;


        default:
          status = MechanicalUnitStatus.Undefined;
          break;
      }
      return status;
    }

    #endregion

  }

}
