/*
 * Collects RobApi I/O unit records into a list of IOUnitData by copying each unit's data and mask
 * bytes. It also defines two small holder classes: one pairs a unit's logical state with its
 * physical state, the other pairs signal data with a mask. Callers add units one at a time through
 * Create, then read the accumulated list from ToList.
 */
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers.Internal;
using RobotStudio.Services.RobApi;

namespace Adapters
{
  public class IOUnitDataFactory
  {
    // Member fields

    private List<IOUnitData> _pList;

    // Constructors etc.
    public IOUnitDataFactory()
    {
      this._pList = new List<IOUnitData>();
    }

    // Methods
    public List<IOUnitData> ToList()
    {
      // Returns the live list, not a copy, so later Create calls also appear in a list that was
      // already handed out.
      return this._pList;
    }

    public void Create(RobIOUnitData pUnit)
    {
      IOUnitData ioUnitData = new IOUnitData();
      ioUnitData.data = pUnit.Data;
      ioUnitData.mask = pUnit.Mask;
      this._pList.Add(ioUnitData);
    }
  }

  public class IOUnitStateInfo
  {
    // Constructors etc.
    internal IOUnitStateInfo(IOUnitLogState logical, IOUnitPhysState physical)
    {
      this.LogicalValue = logical;
      this.PhysicalValue = physical;
    }

    // Properties
    public IOUnitLogState LogicalValue { get; set; }

    public IOUnitPhysState PhysicalValue { get; set; }
  }

  public class IOUnitDataInfo
  {
    // Constructors etc.
    internal IOUnitDataInfo(byte data, byte mask)
    {
      this.SignalData = data;
      this.Mask = mask;
    }

    // Properties
    public byte SignalData { get; set; }

    public byte Mask { get; set; }
  }
}
