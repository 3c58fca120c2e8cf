using System;
using System.Collections.Generic;

using RobotStudio.Services.RobApi;
using ControllerAPI = DRAVEVIO.Robotics.Controllers;
using ControllerAPIInternal = DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.IOSystemDomain
{
  /// <summary>
  /// Represents an event arg of an IOSignal
  /// </summary>
  public class UnitSignalChangedEventArgs : EventArgs
  {
    private UnitState _state;
    private IOUnitBits[] _outBits;
    private IOUnitBits[] _inBits;

    /// <summary>
    /// Initializes a new instance of the <see cref="UnitSignalChangedEventArgs"/> class.
    /// </summary>
    public UnitSignalChangedEventArgs()
    {
    }

    /// <summary>
    /// Builds the event data from a unit's properties and its changed input and output data. The
    /// logical and physical states are translated together into a single state object.
    /// </summary>
    internal UnitSignalChangedEventArgs(RobIOUnitProperties properties, 
      List<ControllerAPIInternal.IOUnitData> inputData, 
      List<ControllerAPIInternal.IOUnitData> outputData)
    {
      Adapters.IOUnitStateInfo stateInfo =
        Adapters.IOUnitAdapter.TranslateState(
          properties.LogicalState, properties.PhysicalState);

      _state = new UnitState(stateInfo);
      _outBits = CreateSignalArray(outputData);
      _inBits = CreateSignalArray(inputData);
    }

    /// <summary>
    /// Gets the current state of the unit.
    /// </summary>
    /// <value>
    /// Read-only information object describing the state of the Unit.
    /// </value>
    public UnitState State
    {
      get
      {
        return _state;
      }
    }

    /// <summary>
    /// Gets the changed IO signals that sends data out on the field.
    /// </summary>
    /// <value>
    /// An array of IOUnitBits objects.
    /// </value>
    public IOUnitBits[] OutputBits
    {
      get
      {
        return _outBits;
      }
    }

    /// <summary>
    /// Gets the changed IO signals that sends data into the controller.
    /// </summary>
    /// <value>
    /// An array of IOUnitBits objects.
    /// </value>
    public IOUnitBits[] InputBits
    {
      get
      {
        return _inBits;
      }
    }

    /// <summary>
    /// Wraps each entry of the list in an IOUnitBits, keeping the list order. An empty list gives
    /// an empty array, never null.
    /// </summary>
    internal static IOUnitBits[] CreateSignalArray(List<ControllerAPIInternal.IOUnitData> signals)
    {
      IOUnitBits[] bits = new IOUnitBits[signals.Count];
      for (int i = 0; i < bits.Length; i++)
      {
        bits[i] = new IOUnitBits(signals[i]);
      }

      return bits;
    }
  }
}
