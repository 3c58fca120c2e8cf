using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Internal;
using RobotStudio.Services.RobApi;

namespace Adapters
{
  // Helper class to hold the netscan changed information.
  public class NetscanChangedInfo
  {
    // Constructors etc.
    internal NetscanChangedInfo(int id, RobCtrlAvailability availability, NetScanEventReason reason)
    {
      this.NetscanId = id;
      this.Availability = (int)availability;
      this.Reason = (int)reason;
    }

    // Properties
    public int NetscanId { get; set; }

    public int Availability { get; set; }

    public int Reason { get; set; }
  }

  /// <summary>An internal class for the NetScan functions.</summary>
  public class RobObjectInfoFactory
  {
    // Member fields
    private List<string> _names;

    // Constructors etc.
    public RobObjectInfoFactory()
    {
      this._names = new List<string>();
    }

    // Methods
    public void AddRobObjectInfo(RobObjectInfo itemRobObjectInfo)
    {
      this._names.Add(itemRobObjectInfo.Name.ToString());
    }

    public List<string> ToList()
    {
      return this._names;
    }
  }

  /// <summary>Provides net scan communication properties and functions.</summary>
  internal class NetscanAdapter : Adapter
  {
    // Member fields
    private uint netscanID;
    private NetScanEventReason netScanEventReason;
    private RobCtrlAvailability robControllerAvailability;

    /// <summary>Public constructor.</summary>
    public NetscanAdapter()
    {
      // Availability starts at the raw value 2, so Unpack before any NetscanChanged event reports
      // that value with ID 0 and the default reason.
      this.robControllerAvailability = (RobCtrlAvailability)2;
    }

    // Methods
    /// <summary>Adds a remote controller at the indicated address to the net scan.</summary>
    /// <param name="address">The IP address of the controller.</param>
    public void AddRemote(IPAddress address)
    {
      // Blocks on the asynchronous call through Result; a failing status code is turned into an
      // SDK exception here, not returned.
      uint statusCode = RobNetscan.Local.AddRemoteController(address.ToString()).Result;
      if (ExceptionManager.Failed(statusCode))
        throw ExceptionManager.Create(statusCode);
    }

    /// <summary>Gets the current information about the specified controller.</summary>
    /// <param name="id">The network connection ID for the controller.</param>
    /// <returns>Handle to a general object for controller information.</returns>
    public DRAVEVIO.Robotics.Controllers.ControllerInfo GetInfo(int id)
    {
      try
      {
        // Result blocks until the controller info arrives; any failure, including one wrapped by
        // the task, is rethrown through ExceptionManager.
        return new DRAVEVIO.Robotics.Controllers.ControllerInfo(RobNetscan.Local.GetControllerInfo((uint)id).Result);
      }
      catch (Exception ex)
      {
        throw ExceptionManager.Create(ex);
      }
    }

    /// <summary>Gets the run level of the specified controller.</summary>
    /// <param name="id">The network connection ID for the controller.</param>
    /// <returns>The run level of the controller.</returns>
    public DRAVEVIO.Robotics.Controllers.Level GetLevel(int id)
    {
      // Makes a full GetInfo round trip just to read the run level, so it fails in the same ways
      // as GetInfo.
      return this.GetInfo(id).RunLevel;
    }

    /// <summary>Gets the type of the indicated controller.</summary>
    /// <param name="id">The network connection ID for the controller.</param>
    /// <returns>The type of the controller.</returns>
    public ControllerType GetType(int id)
    {
      try
      {
        // Only a VC controller maps to Virtual; every other controller type is reported as Real.
        return RobNetscan.Local.GetControllerInfo((uint)id).Result.Type != RobCtrlType.VC ? ControllerType.Real : ControllerType.Virtual;
      }
      catch (Exception ex)
      {
        throw ExceptionManager.Create(ex);
      }
    }

    public int GetId(Url url)
    {
      try
      {
        uint result = RobNetscan.Local.GetNetscanIdFromURL((string)url).Result;
        // The unchecked cast turns IDs above int.MaxValue into negative numbers; GetInfo casts
        // back to uint, so the round trip keeps the ID.
        return (int)result;
      }
      catch (Exception ex)
      {
        throw ExceptionManager.Create(ex);
      }
    }

    /// <summary>Scans the network for controller connections.</summary>
    /// <returns>A generic list of available controller connections(ControllerInfo).</returns>
    public List<DRAVEVIO.Robotics.Controllers.ControllerInfo> Scan()
    {
      try
      {
        // Waits for the whole scan to finish and wraps each result; an empty scan gives an empty
        // list, not null.
        return RobNetscan.Local.GetAllControllersAsync().Result.Select(ci => new DRAVEVIO.Robotics.Controllers.ControllerInfo(ci)).ToList();
      }
      catch (Exception e)
      {
        throw ExceptionManager.Create(e);
      }
    }

    /// <summary>Unpacks the values of the member variables into network scan changed information.</summary>
    /// <returns>NetscanChangedInfo object.</returns>
    public NetscanChangedInfo Unpack()
    {
      // Reports only the values stored by the most recent NetscanChanged callback, so a later
      // event overwrites an earlier one before it is read.
      return new NetscanChangedInfo((int)this.netscanID, this.robControllerAvailability, this.netScanEventReason);
    }

    /// <summary>Subscribes the indicated handler to the indicated event raised by the Controller.</summary>
    /// <param name="id">The indicated event.</param>
    /// <param name="sender">The indicated sender (in most cases: this).</param>
    /// <param name="handler">The event handler which will be invoked when the event is raised.</param>
    /// <returns>The handle to the subscribed event, to be used for unsubscribe.</returns>
    public object Subscribe(EventId id, object sender, EventHandler handler)
    {
      // Uses priority 0, which the four-argument overload ignores.
      return this.Subscribe(id, sender, handler, 0);
    }

    /// <summary>Subscribes the indicated handler to the indicated event raised by the Controller.</summary>
    /// <param name="eventID">The indicated event.</param>
    /// <param name="sender">The indicated sender (in most cases: this).</param>
    /// <param name="handler">The event handler which will be invoked when the event is raised.</param>
    /// <param name="prio">A priority for the handler (not used).</param>
    /// <returns>The handle to the subscribed event, to be used for unsubscribe.</returns>
    public object Subscribe(EventId eventID, object sender, EventHandler handler, int prio)
    {
      try
      {
        // Only NetscanChanged is handled; any other event ID subscribes nothing and returns null.
        if (eventID == EventId.NetscanChanged)
          return RobNetscan.Local.Subscribe((id, availability, reason) =>
          {
            // The fields are written before the handler runs so that Unpack inside the handler
            // sees this event's values.
            this.netscanID = id;
            this.robControllerAvailability = availability;
            this.netScanEventReason = reason;
            // The handler gets empty EventArgs; details must be read through Unpack.
            handler(sender, new EventArgs());
          });
      }
      catch (Exception ex)
      {
        throw ExceptionManager.Create(ex);
      }
      // Reached only for event IDs other than NetscanChanged.
      return null;
    }

    /// <summary>Unsubscribes from a earlier subscription.</summary>
    /// <param name="token">The token (obtained from an Subscribe-method).</param>
    public void Unsubscribe(object token)
    {
      try
      {
        // Expects the token returned by Subscribe.
        RobNetscan.Local.Unsubscribe(token);
      }
      catch (Exception ex)
      {
        throw ExceptionManager.Create(ex);
      }
    }
  }
}
