/*
 * Finds robot controllers on the network, adds remote controllers by IP address, reads controller
 * info by netscan id and reports scan changes. It calls static RobNetscan methods instead of a
 * controller connection, so it is built without a Url. A Subscribe callback caches the changed
 * controller's id, availability and reason in fields, then raises the handler. Unpack returns that
 * cached triple. Unsubscribe takes the token that Subscribe returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RobotStudio.Services.RobApi;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Internal;
using System.Net;

namespace Adapters
{
    [CLSCompliant(false)]
    public class Netscan : Adapter
    {
        UInt32 netscanID;
        NetScanEventReason netScanEventReason;
        /// <summary>
        /// Starts as Removed, so Unpack before any callback reports a removed controller with id 0
        /// and the default reason.
        /// </summary>
        RobCtrlAvailability robControllerAvailability = RobCtrlAvailability.Removed;

        public Netscan()
            : base(null)
        { }

        #region Interface
        public void AddRemote(IPAddress address)
        {
            // This call reports failure through a returned code instead of an exception, so the
            // code is checked with ExceptionManager.Failed and turned into an exception here.
            UInt32 exceptionCode = RobNetscan.AddRemoteController(address.ToString()).Result;

            if (ExceptionManager.Failed(exceptionCode))
                throw ExceptionManager.Create(exceptionCode);
        }

        public ControllerInfo GetInfo(int id)
        {
            try
            {
                ControllerInfoFactory ciFactory = new ControllerInfoFactory();
                return ciFactory.CreateInfo(RobNetscan.GetControllerInfo((UInt32)id).Result);
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }

        public Level GetLevel(int id)
        {
            // Fetches the full info and reads its RunLevel, so errors surface as GetInfo's
            // exceptions.
            return GetInfo(id).RunLevel;
        }

        public ControllerType GetType(int id)
        {
            try
            {
                ControllerInfoFactory ciFactory = new ControllerInfoFactory();
                ControllerInfo res = ciFactory.CreateInfo(RobNetscan.GetControllerInfo((UInt32)id).Result);
                // Builds the full info only to read IsVirtual. This overload takes an int, so it
                // sits beside object.GetType() instead of replacing it.
                return (res.IsVirtual) ? ControllerType.Virtual : ControllerType.Real;
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }

        public int GetId(Url url)
        {
            try
            {
                // The uint id is cast to int, so in an unchecked context ids above int.MaxValue
                // wrap to negative: 4294967295 becomes -1.
                return (int)RobNetscan.GetNetscanIdFromURL((string)url).Result;
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }

        public List<ControllerInfo> Scan()
        {
            try
            {
                // Blocks until the scan finishes; each controller record goes to the factory, and
                // the factory's list is returned.
                RobControllerInfo[] rcif = RobNetscan.GetAllControllersAsync().Result;
                ControllerInfoFactory factory = new ControllerInfoFactory();
                foreach (RobControllerInfo item in rcif)
                    factory.AddControllerInfoFactory(item);

                return factory.ToList();
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }
        #endregion


        #region Subscription
        public NetscanChangedInfo Unpack()
        {
            // Returns the values cached by the latest NetscanChanged callback, not a fresh query;
            // netscanID is cast from uint to int.
            return new NetscanChangedInfo((int)netscanID, robControllerAvailability, netScanEventReason);
        }
        #endregion


        #region Subscribe

        public object Subscribe(EventId id, object sender, EventHandler handler)
        {
            // Delegates with a priority of 0.
            return Subscribe(id, sender, handler, 0);
        }

        public object Subscribe(EventId eventID, object sender, EventHandler handler, int prio)
        {
            try
            {
                // Only NetscanChanged subscribes, returning RobNetscan's token, which Unsubscribe
                // needs; other ids return null. The fields are written before the handler runs, so
                // the handler can call Unpack.
                if (eventID == EventId.NetscanChanged)
                    return RobNetscan.Subscribe(new Action<uint, RobCtrlAvailability, NetScanEventReason>((id, availability, reason) =>
                    {
                        //Store the new states persistently
                        netscanID = id;
                        robControllerAvailability = availability;
                        netScanEventReason = reason;

                        handler(sender, new EventArgs()); //throw event
                    }));
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }

            return null;
        }

        #endregion

        #region Unsubscribe

        public void Unsubscribe(object token)
        {
            try
            {
                RobotStudio.Services.RobApi.RobNetscan.Unsubscribe(token);
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }
        #endregion
    }
}
