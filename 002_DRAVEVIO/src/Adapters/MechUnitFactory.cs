using System.Collections.Generic;
using RobotStudio.Services.RobApi;

namespace Adapters
{
  /// <summary>Object to store the Name, Activation state and Type of a Mechanical Unit.</summary>
  public struct MechUnitInfo
  {
    /// <summary>Is the mechanical unit activated?</summary>
    public bool Activated { get; set; }

    /// <summary>Name of the mechanical unit.</summary>
    public string Name { get; set; }

    /// <summary>Type of the mechanical unit.</summary>
    public int Type { get; set; }
  }

  /// <summary>Object to store the Name, Activation state, Type and Drive Module of a Mechanical Unit.</summary>
  public struct MechUnitInfo4
  {
    /// <summary>Is the mechanical unit activated?</summary>
    public bool Activated { get; set; }

    /// <summary>Name of the mechanical unit.</summary>
    public string Name { get; set; }
    public int Type { get; set; }

    /// <summary>Drive module value of the mechanical unit.</summary>
    public int DriveModule { get; set; }
  }

  /// <summary>An internal class to support a mechanical unit factory.</summary>
  internal class MechUnitFactory
  {
    // Member fields
    private List<MechUnitInfo4> _list;

    /// <summary>Constructor of a MechUnitFactory object.</summary>
    public MechUnitFactory()
    {
      this._list = new List<MechUnitInfo4>();
    }

    /// <summary>Adds a new mechanical unit information to the MechUnitFactory list.</summary>
    /// <param name="unit">A mechanical unit object of type RobMechUnitNameAndMode.</param>
    public void AddMechUnitFactory(RobMechUnitNameAndMode unit)
    {
      var item = new MechUnitInfo4();
      // Activated is true only when the mode has the raw value 1; every other mode counts as not
      // activated.
      item.Activated = unit.Mode == (RobMechUnitMode)1;
      item.Name = unit.Name;
      // Type receives the raw mode value, as in GetMechUnits. The name and mode list gives no drive
      // module, so DriveModule is -1, which the mechanical unit reads as not reported.
      item.Type = (int)unit.Mode;
      item.DriveModule = -1;
      this._list.Add(item);
    }

    /// <summary>Returns the internal _list member of the MechUnitFactory object.</summary>
    /// <returns>A list of mechanical unit information.</returns>
    public List<MechUnitInfo4> ToList()
    {
      // Returns the internal list itself, so changes made by the caller show up in the factory.
      return this._list;
    }
  }
}
