/*
 * Wraps internal IO unit objects as public Unit objects bound to one controller. The collection
 * overload walks the sequence in order, casting each element to IOUnitInternal and taking its
 * Name, so any element of another type throws InvalidCastException.
 */
using System.Collections.Generic;

using ControllerAPI = DRAVEVIO.Robotics.Controllers;
using ControllerAPIInternal = DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.IOSystemDomain
{
  internal sealed class UnitFactory
  {
    private ControllerAPI.Controller _controller;

    public UnitFactory(Controller controller)
    {
      _controller = controller;
    }

    public Unit Create(string name, ControllerAPIInternal.IOUnitInternal internalUnit)
    {
      Unit unit = new Unit(_controller, name);
      unit.InternalUnit = internalUnit;
      return unit;
    }

    public UnitCollection Create(System.Collections.IEnumerable units)
    {
      UnitCollection col = new UnitCollection();
      foreach (ControllerAPIInternal.IOUnitInternal unit in units)
      {
        col.Add(Create(unit.Name, unit));
      }

      return col;
    }
  }
}
