/*
 * Wraps calls for one I/O unit, named by the last segment of the adapter's url, on the controller
 * connection. Every call blocks on the returned task. Any caught exception is passed to
 * ExceptionManager.Create, and the exception it returns is thrown. State reads go through
 * RobGetProperties and TranslateState, which convert the RobApi logical and physical enums into an
 * IOUnitStateInfo. Data reads turn each RobIOUnitData record into IOUnitData through an
 * IOUnitDataFactory.
 */
using DRAVEVIO.Robotics.Controllers.Internal;
using RobotStudio.Services.RobApi;
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics;

namespace Adapters
{
  internal class IOUnitAdapter : Adapter
  {
    /// <summary>
    /// UnpackProperties translates this logical and physical state pair for
    /// EventId.LogicalAndPhysicalState.
    /// </summary>
    private RobIOUnitLogicalState logState;
    private RobIOUnitPhysicalState phyState;

    /// <summary>
    /// UnpackProperties reads this separate pair for EventId.IOUnitStateBitChanged, so each of the
    /// two events has its own cached state.
    /// </summary>
    private RobIOUnitLogicalState logStateForBit;
    private RobIOUnitPhysicalState phyStateForBit;

    public IOUnitAdapter(ControllerInternal ctrl, Url url) : base(ctrl, url) { }

    #region Sets

    /// <summary>
    /// Writes input bits of this unit starting at startAt. data and mask are passed through
    /// unchanged, and the call blocks until the write task finishes.
    /// </summary>
    public void WriteInputData(int startAt, uint data, uint mask)
    {
      try
      {
        Connection.IO.WriteInputData(_url.LastPartAsName, startAt, data, mask).Wait();
      }
      catch (Exception e)
      {
        throw ExceptionManager.Create(e);
      }
    }

    #endregion

    #region Gets
    /// <summary>
    /// Fetches fresh properties on every call, so the result reflects the controller at call time
    /// and not the cached fields.
    /// </summary>
    public IOUnitStateInfo GetState()
    {
      var iouprop = RobGetProperties();

      return TranslateState(iouprop.LogicalState, iouprop.PhysicalState);
    }

    public RobIOUnitProperties RobGetProperties()
    {
      try
      {
        // The first argument is the fifth '/'-separated segment of the url string (index 4). A url
        // with fewer segments makes the index throw, and the catch below wraps that exception as
        // well.
        return Connection.IO.GetIOUnitProperties(_url.ToString().Split('/')[4], _url.LastPartAsName).Result;
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }

    /// <summary>
    /// Any event id other than the two handled below returns Unknown/Unknown. The matching branch
    /// only reads the cached fields and makes no controller call.
    /// </summary>
    public IOUnitStateInfo UnpackProperties(EventId eventID)
    {
      var IOUnitState = new IOUnitStateInfo(IOUnitLogState.Unknown, IOUnitPhysState.Unknown);

      if (eventID.Equals(EventId.LogicalAndPhysicalState))
      {
        IOUnitState = TranslateState(logState, phyState);
      }
      else if (eventID.Equals(EventId.IOUnitStateBitChanged))
      {
        IOUnitState = TranslateState(logStateForBit, phyStateForBit);
      }

      return IOUnitState;
    }

    /// <summary>
    /// Gets the Output Data of the unit.
    /// </summary>
    public List<IOUnitData> ReadOutputData()
    {
      //get the data
      try
      {
        // Selects the unit the same way as RobGetProperties: index 4 of the split url plus the
        // unit name.
        RobIOUnitData[] iodata = Connection.IO.ReadOutputData(_url.ToString().Split('/')[4], _url.LastPartAsName).Result;

        // The factory collects an entry for each record passed to Create, and ToList hands them
        // back as the result.
        IOUnitDataFactory iodataFactory = new IOUnitDataFactory();

        foreach (var iod in iodata)
        {
          iodataFactory.Create(iod);
        }

        return iodataFactory.ToList();
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }

    public List<IOUnitData> ReadInputData()
    {
      //get the data
      try
      {
        var iodata = Connection.IO.ReadInputData(_url.ToString().Split('/')[4], _url.LastPartAsName).Result;

        IOUnitDataFactory iodataFactory = new IOUnitDataFactory();

        foreach (var iod in iodata)
        {
          iodataFactory.Create(iod);
        }
        return iodataFactory.ToList();
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }


    #endregion
    #region Private Methods

    /// <summary>
    /// Each switch starts from Unknown and falls back to Unknown in its default branch, so an enum
    /// value without a matching case comes out as Unknown instead of failing. The two states are
    /// mapped independently: for example, Enabled with Error gives LogicalValue Enabled and
    /// PhysicalValue Error.
    /// </summary>
    internal static IOUnitStateInfo TranslateState(RobIOUnitLogicalState logicalState, RobIOUnitPhysicalState physicalState)
    {
      var IOUnitState = new IOUnitStateInfo(IOUnitLogState.Unknown, IOUnitPhysState.Unknown);

      switch (logicalState)
      {
        case RobIOUnitLogicalState.Unknown:
          IOUnitState.LogicalValue = IOUnitLogState.Unknown;
          break;

        case RobIOUnitLogicalState.Disabled:
          IOUnitState.LogicalValue = IOUnitLogState.Disabled;
          break;

        case RobIOUnitLogicalState.Enabled:
          IOUnitState.LogicalValue = IOUnitLogState.Enabled;
          break;

        default:
          IOUnitState.LogicalValue = IOUnitLogState.Unknown;
          break;
      }

      switch (physicalState)
      {

        case RobIOUnitPhysicalState.Deactivated:
          IOUnitState.PhysicalValue = IOUnitPhysState.Deactivated;
          break;

        case RobIOUnitPhysicalState.Error:
          IOUnitState.PhysicalValue = IOUnitPhysState.Error;
          break;

        case RobIOUnitPhysicalState.Init:
          IOUnitState.PhysicalValue = IOUnitPhysState.Init;
          break;

        case RobIOUnitPhysicalState.Running:
          IOUnitState.PhysicalValue = IOUnitPhysState.Running;
          break;

        case RobIOUnitPhysicalState.Startup:
          IOUnitState.PhysicalValue = IOUnitPhysState.Startup;
          break;

        case RobIOUnitPhysicalState.Unconfigured:
          IOUnitState.PhysicalValue = IOUnitPhysState.Unconfigured;
          break;

        case RobIOUnitPhysicalState.Unconnected:
          IOUnitState.PhysicalValue = IOUnitPhysState.Unconnected;
          break;

        case RobIOUnitPhysicalState.Unknown:
          IOUnitState.PhysicalValue = IOUnitPhysState.Unknown;
          break;

        default:
          IOUnitState.PhysicalValue = IOUnitPhysState.Unknown;
          break;
      }

      return IOUnitState;
    }


    #endregion
  }
}
