/*
 * Holds read-only value types that describe an I/O unit's state. UnitState reads physical and
 * logical values out of an internal state info, and two wrappers carry one internal state each.
 * UnitBitState bundles a UnitState with the unit's output and input bit arrays.
 * UnitStateChangedEventArgs builds its UnitState from the logical and physical states in a unit's
 * properties, translated by IOUnitAdapter.
 */
using System;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Internal;
using Adapters;
using RobotStudio.Services.RobApi;

namespace DRAVEVIO.Robotics.Controllers.IOSystemDomain
{
	public struct UnitState
	{
		
		private IOUnitStateInfo _state;
		
		internal UnitState(IOUnitStateInfo state)
		{
			_state = state;
		}
		
		public DRAVEVIO.Robotics.Controllers.Internal.IOUnitPhysState PhysicalState
		{
			get
			{
				return _state.PhysicalValue;
			}
		}
				
		public DRAVEVIO.Robotics.Controllers.Internal.IOUnitLogState LogicalState
		{
			get
			{
				return _state.LogicalValue;
			}
		}	
	}
	
	public struct IOUnitPhysicalState
	{
		private DRAVEVIO.Robotics.Controllers.Internal.IOUnitPhysState _physState;

		internal IOUnitPhysicalState(DRAVEVIO.Robotics.Controllers.Internal.IOUnitPhysState physState)
		{
			_physState = physState;
		}
		
		public DRAVEVIO.Robotics.Controllers.Internal.IOUnitPhysState PhysicalState
		{
			get
			{
				return _physState;
			}
		}	
	}
	
	public struct IOUnitLogicalState
	{
		private DRAVEVIO.Robotics.Controllers.Internal.IOUnitLogState _logState;
		
		internal IOUnitLogicalState(DRAVEVIO.Robotics.Controllers.Internal.IOUnitLogState logState)
		{
			_logState = logState;
		}
		
		public DRAVEVIO.Robotics.Controllers.Internal.IOUnitLogState LogicalState
		{
			get
			{
				return _logState;
			}
		}
	}
	
	public struct UnitBitState
	{		
		UnitState _unitState;
		/// <summary>
		/// The arrays are stored and returned by reference, so the value shares them with whoever
		/// built it, and changes made through either side are seen by both.
		/// </summary>
		IOUnitBits[] _outBits;
		IOUnitBits[] _inBits;
		
		public UnitState State{
			get {return _unitState;}				
		}
		
		public IOUnitBits[] OutputBits
		{
			get {return _outBits;}
		}
		
		public IOUnitBits[] InputBits
		{
			get {return _inBits;}
		}
		
		internal UnitBitState(UnitState unitState, IOUnitBits[] outBits, IOUnitBits[] inBits)
		{
			_unitState = unitState;
			_outBits = outBits;
			_inBits = inBits;
		}
	}
	

	
	public class UnitStateChangedEventArgs : EventArgs
	{
		private UnitState _newUnitState;
		
		internal UnitStateChangedEventArgs(RobIOUnitProperties properties)
		{
			// The translated state is fixed at construction, so NewUnitState does not change
			// afterward.
			_newUnitState = new UnitState(IOUnitAdapter.TranslateState(properties.LogicalState, properties.PhysicalState));
		}
		
		public UnitState NewUnitState
		{
			get
			{
				return _newUnitState;
			}
		}
	}
}
