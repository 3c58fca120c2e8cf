/*
 * Reads and drives one mechanical unit of a robot controller. The unit is named by the last part
 * of its Url, and the controller connection comes from Url segment 1. Every member blocks on a
 * RobApi task and rethrows failures through ExceptionManager, using the inner exception's HResult.
 * Status queries share one mapping from RobApi statuses into MechanicalUnitStatus. Cartesian reads
 * share one conversion into an 11-element float array.
 */
using System;
using System.Linq;
using RobotStudio.Services.RobApi;
using DRAVEVIO.Robotics;

using DRAVEVIO.Robotics.Controllers.MotionDomain;

namespace Adapters
{
    [CLSCompliant(false)]
    public class MechUnit : Adapter
    {
        private RobControllerConnection _robControllerConnection;

        public MechUnit(Url url)
            : base(url)
        {
            _url = url;
            _robControllerConnection = CreateControllerObject(url.ToString().Split('/')[1]);
        }

        public bool IsCalibrated
        {
            get 
            {
                try
                {
                    // True only for the exact Calibrated status. Referenced and Synchronized give
                    // false here, although GetMechanicalUnitStatus maps all three to Synchronized.
                    RobMechUnitStatus calibrated = _robControllerConnection.Motion.GetMechUnitStatus(_url.LastPartAsName).Result;
                    return (calibrated == RobMechUnitStatus.Calibrated);
                }
                catch (Exception e)
                {
                    throw ExceptionManager.Create(e.InnerException.HResult);
                }
            }
        }

        public int NoOfAxes 
        {
            get
            {
                try
                {
                    return _robControllerConnection.Motion.GetNumberOfAxes(_url.LastPartAsName).Result;
                }
                catch (Exception e)
                {
                    throw ExceptionManager.Create(e.InnerException.HResult);
                }
            }
        }
        
        public string Task 
        { 
            get
            {
                try
                {
                    return _robControllerConnection.Motion.GetTask(_url.LastPartAsName).Result;
                }
                catch (Exception e)
                {
                    throw ExceptionManager.Create(e.InnerException.HResult);
                }
            }
        }
        
        public int Type 
        {
            get
            {
                try
                {
                    // The RobApi mechanical unit type enum is returned as its underlying integer
                    // value.
                    return (int)_robControllerConnection.Motion.GetMechUnitType(_url.LastPartAsName).Result;
                }
                catch (Exception e)
                {
                    throw ExceptionManager.Create(e.InnerException.HResult);
                }
            }
        }
        
        public string Tool
        {
            get
            {
                try
                {
                    return _robControllerConnection.Motion.GetTool(_url.LastPartAsName).Result;
                }
                catch (Exception e)
                {
                    throw ExceptionManager.Create(e.InnerException.HResult);
                }
            }
        }
        
        public string WorkObject 
        {
            get
            {
                try
                {
                    return _robControllerConnection.Motion.GetWorkObject(_url.LastPartAsName).Result;
                }
                catch (Exception e)
                {
                    throw ExceptionManager.Create(e.InnerException.HResult);
                }
            }
        }

        public float[] Joints
        {
            get
            {
                try
                {
                    // The array always has six elements, rax_1 to rax_6 in order.
                    RobTypeJoint robJoints = _robControllerConnection.Motion.GetJointValues(_url.LastPartAsName).Result;

                    return new float[] { robJoints.rax_1, robJoints.rax_2, robJoints.rax_3,
                                         robJoints.rax_4, robJoints.rax_5, robJoints.rax_6 };
                }
                catch (Exception e)
                {
                    throw ExceptionManager.Create(e.InnerException.HResult);
                }
            }
        }

        public string PayLoad
        {
            get
            {
                try
                {
                    return _robControllerConnection.Motion.GetPayLoad(_url.LastPartAsName).Result;
                }
                catch (Exception e)
                {
                    throw ExceptionManager.Create(e.InnerException.HResult);
                }
            }
        }

        public float[] GetCartesianValues(int coordinate)
        {
            // Delegates with null tool and work object names and the same coordinate value.
            return GetCartesianValues((string) null, (string) null, coordinate);
        }

        public float[] GetCartesianValues(string tool, string wobj, int coordinate)
        { 
            try
            {
                // The int coordinate is cast straight to RobCoordSystem with no range check, and
                // the returned position is flattened by ToArray.
                return ToArray(_robControllerConnection.Motion.GetCartesianPosition(_url.LastPartAsName, tool, wobj, (RobCoordSystem)coordinate, false).Result);
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }

        /// <summary>
        /// Setup the FineCalibration to axis in the given parameter signal - value are taken from the touning sensor
        /// </summary>
        /// <param name="axis">0-all(number subscribe on signal), 1..6-axis</param>
        public void FineCalibrate(int axis)
        {
            try
            {
                _robControllerConnection.Motion.FineCalibrate(_url.LastPartAsName, axis).Wait(); 
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }

        /// <summary>
        /// Resets the revolution counter in the robot mechanical unit.
        /// </summary>
        /// <param name="axis">axis = 0 resets for all axes of the robot mechanical unit and 1..6 axis.</param>
        public void SetRevolutionCounter(int axis)
        {
            try
            {
                _robControllerConnection.Motion.SetRevCounter(_url.LastPartAsName, axis).Wait();
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }

        public MechanicalUnitStatus GetMechanicalUnitStatus() 
        {
            try
            {
                // Makes the same controller query as IsCalibrated, but passes the raw status
                // through MapMechanicalUnitStatus instead of a single comparison.
                RobMechUnitStatus rstaus = _robControllerConnection.Motion.GetMechUnitStatus(_url.LastPartAsName).Result;
                return MapMechanicalUnitStatus(rstaus);
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }

        /// <summary>
        /// gets the mechanical unit axis-status.
        /// </summary>
        /// <param name="axis">0: Indicates the status of the complete mechanical unit
        /// 1 - 6: Indicates the status of axis 1 - 6.</param>
        public MechanicalUnitStatus GetSingleAxisStatus(int axis)
        {
            try
            {
                // The axis number is passed on unchanged, and the result goes through the same
                // mapping as the whole-unit status.
                RobMechUnitStatus rstaus = _robControllerConnection.Motion.GetSingleAxisStatus(this._url.LastPartAsName, axis).Result;
                return MapMechanicalUnitStatus(rstaus);
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }

        /// <summary>
        /// Transforms an RobCartesian Object to an float array
        /// </summary>
        private static float[] ToArray(RobCartesian cart)
        {
            // Layout: indices 0-2 hold the translation x, y, z; 3-6 hold the quaternion q1-q4;
            // 7-10 hold the configuration cf1, cf4, cf6, cfx. Callers index into this fixed order.
            return new float[] 
            { 
                cart.trans.x, 
                cart.trans.y, 
                cart.trans.z,
                cart.rot.q1,
                cart.rot.q2,
                cart.rot.q3,
                cart.rot.q4,
                cart.robconf.cf1,
                cart.robconf.cf4,
                cart.robconf.cf6,
                cart.robconf.cfx
            };
        }

        /// <summary>
        /// Collapses RobApi statuses into fewer groups: Calibrated, Referenced and Synchronized all
        /// become Synchronized, Uncalibrated and Unreferenced become NotSynchronized, and values
        /// with no case become Undefined. Example: Referenced maps to Synchronized.
        /// </summary>
        MechanicalUnitStatus MapMechanicalUnitStatus(RobMechUnitStatus rstaus)
        {
            // The mechanical unit is in a undefined state.
            MechanicalUnitStatus status = MechanicalUnitStatus.Undefined;

            switch (rstaus)
            {
                case RobMechUnitStatus.Undefined:
                    status = MechanicalUnitStatus.Undefined;
                    break;

                case RobMechUnitStatus.Calibrated:
                case RobMechUnitStatus.Referenced:
                case RobMechUnitStatus.Synchronized:
                    status = MechanicalUnitStatus.Synchronized;
                    break;

                case RobMechUnitStatus.Uncalibrated:
                case RobMechUnitStatus.Unreferenced:
                    status = MechanicalUnitStatus.NotSynchronized;
                    break;

                case RobMechUnitStatus.Uncommutated:
                    status = MechanicalUnitStatus.NotCalibrated;
                    break;

                case RobMechUnitStatus.Unknown:
                    status = MechanicalUnitStatus.NotCommutated;
                    break;

                case RobMechUnitStatus.Init:
                    status = MechanicalUnitStatus.Initiated;
                    break;

                default:
                    status = MechanicalUnitStatus.Undefined;
                    break;
            }

            return status;
        }
    }
}
