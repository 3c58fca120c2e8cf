/*
 * Lists the controller's mechanical units and raises an event when their modes change, using the
 * connection for the controller in Url segment 1. Calls block on RobApi tasks and rethrow failures
 * through ExceptionManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RobotStudio.Services.RobApi;
using DRAVEVIO.Robotics;

namespace Adapters
{
    [CLSCompliant(false)]
    public class MotionSystem : Adapter
    {
        private RobControllerConnection _robControllerConnection;

        public MotionSystem(Url url)
            : base(url)
        {
            _robControllerConnection = CreateControllerObject(url.ToString().Split('/')[1]);
        }

        #region Interface
        /// <summary>
        /// Gets all the mechanical units in the system.
        /// </summary>
        public List<MechUnitInfo4> GetMechUnits()
        {
            try
            {
                // Builds one MechUnitInfo4 per record, copying the name and drive module;
                // Activated is true only when the mode equals Activated.
                RobMechUnitData[] robData = _robControllerConnection.Motion.GetMechanicalUnitsData().Result;
                List<MechUnitInfo4> mechList = new List<MechUnitInfo4>();
                foreach (RobMechUnitData item in robData)
                {
                    MechUnitInfo4 unit = new MechUnitInfo4();
                    unit.Name = item.name;
                    unit.DriveModule = item.driveModule;
                    //if its rawvalue is 1 (which means Activated), then set it's activated to true.
                    if (item.mode == RobMechUnitMode.Activated)
                    {
                        unit.Activated = true;
                    }
                    else
                    {
                        unit.Activated = false;
                    }
                    unit.Type = (int)item.mode;
                    mechList.Add(unit);
                }

                return mechList;
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }

        /// <summary>
        /// Gets all the mechanical units in the system.
        /// </summary>
        public List<MechUnitInfo4> GetMechUnitsOld()
        {
            try
            {
                // Another listing, built from the name-and-mode list: each entry goes to the
                // factory, and the factory's accumulated list is returned.
                RobMechUnitNameAndMode[] robData = _robControllerConnection.Motion.GetMechanicalUnitsModeList().Result;
                MechUnitFactory factory = new MechUnitFactory();
                foreach (RobMechUnitNameAndMode item in robData)
                    factory.AddMechUnitFactory(item);

                return factory.ToList();
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }

        #endregion

        /// <summary>
        /// Only MechUnitModeChanged subscribes and returns RobApi's id; any other event id returns
        /// 0. The callback carries no data, so the handler gets empty EventArgs and can call
        /// GetMechUnits for the new modes.
        /// </summary>
        public uint Subscribe(EventId eventID, object sender, EventHandler handler)
        {
            try
            {
                if (eventID == EventId.MechUnitModeChanged)
                    return _robControllerConnection.Motion.SubscribeOnMechUnitsModeChanged(new Action(() =>
                    {
                        handler(sender, new EventArgs()); //throw event
                    })).Result;
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }

            return 0;
        }
    }
}
