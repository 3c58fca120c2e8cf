/*
 * Gives access to a controller's signals, buses and units. It looks them up in the internal I/O
 * system inside the current controller context and turns each internal record into a public object
 * through one of three factories built in the constructor. Single lookups return null when the
 * name is not found, while list lookups return a new collection that may be empty. The filtered
 * signal queries pick one internal source by priority: Common first, then System, then a type
 * enumeration built from the remaining flags, and otherwise all signals.
 */
using System;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Internal;
using System.Collections.Generic;
using Adapters;

namespace DRAVEVIO.Robotics.Controllers.IOSystemDomain
{			
	public sealed class IOSystem : SDKControllerBoundBase
	{
		/// <summary>
		/// There is one factory per kind of object, and each is bound to the controller given to
		/// the constructor.
		/// </summary>
		private SignalFactory _factory;
		private UnitFactory _unitFactory;
		private BusFactory _busFactory;
		
		
		internal IOSystem(Controller controller): base(controller)
		{
			_factory = new SignalFactory(controller);
			_unitFactory = new UnitFactory(controller);
			_busFactory = new BusFactory(controller);
		}
		
		public Signal GetSignal(string name)
		{
			// The name is validated through Argument.CheckString before any controller access.
			// Buses and units use the same resource key.
			Argument.CheckString(name, "name", "BadSignalName");
			Signal result = null;
			using (CurrentContext)
			{
				DRAVEVIO.Robotics.Controllers.Internal.IOSignalInternal initernalSignal = InternalController.IOSystem.Signals.Find(name);
				if (initernalSignal != null)
				{
					// The factory picks AnalogSignal, DigitalSignal or GroupSignal from the
					// internal type flags, and throws if the type carries none of them or more
					// than one.
					result = _factory.Create(name, initernalSignal, initernalSignal.Type);
				}
			}
			return result;
		}
		
		public SignalCollection GetSignals(IOFilterTypes filter)
		{	
			using (CurrentContext)
			{			
				System.Collections.IEnumerable enumerable;				
				// Common wins over every other flag, so Common | Input still returns all common
				// signals; System is checked next.
				if ((filter & IOFilterTypes.Common) == IOFilterTypes.Common)
				{
					enumerable = InternalController.IOSystem.CommonSignals;
				}
				else if ((filter & IOFilterTypes.System) == IOFilterTypes.System)
				{
					enumerable = InternalController.IOSystem.SystemSignals;
				}
				else if ((filter & (IOFilterTypes.Input | IOFilterTypes.Output | IOFilterTypes.Analog | IOFilterTypes.Digital | IOFilterTypes.Group)) != IOFilterTypes.None)
				{					
					// An empty unit name is passed here, while the two-argument overload passes
					// its unit argument.
					enumerable = InternalController.IOSystem.CreateTypeEnum(Convert(filter), string.Empty);
				}
				else
				{					
					// With no recognized flag, for example IOFilterTypes.None, every signal is
					// returned.
					enumerable = InternalController.IOSystem.Signals;
				}
				return _factory.Create(enumerable);						
			}	
			
		}
		
		public SignalCollection GetSignals(IOFilterTypes filter, string unit)
		{
			using (CurrentContext)
			{
				System.Collections.IEnumerable enumerable;
				
				if ((filter & IOFilterTypes.Common) == IOFilterTypes.Common)
				{
					enumerable = InternalController.IOSystem.CommonSignals;
				}
				else if ((filter & IOFilterTypes.System) == IOFilterTypes.System)
				{
					enumerable = InternalController.IOSystem.SystemSignals;
				}
				else if ((filter & (IOFilterTypes.Input | IOFilterTypes.Output | IOFilterTypes.Analog | IOFilterTypes.Digital | IOFilterTypes.Group | IOFilterTypes.Unit)) != IOFilterTypes.None)
				{
					enumerable = InternalController.IOSystem.CreateTypeEnum(Convert(filter), unit);
				}
				else
				{
					enumerable = InternalController.IOSystem.Signals;
				}
				
				return _factory.Create(enumerable);				
			}
		}
		
		public Bus GetBus(string name)
		{
			Argument.CheckString(name, "name", "BadSignalName");
			Bus result = null;
			using (CurrentContext)
			{
				DRAVEVIO.Robotics.Controllers.Internal.IOBusInternal internalBus = InternalController.IOSystem.Buses.Find(name);
				if (internalBus != null)
				{
					result = _busFactory.Create(name, internalBus);
				}
			}
			return result;
		}		
		
		public BusCollection GetBuses()
		{	
			System.Collections.IEnumerable enumerable = null;
			using (CurrentContext)
			{				
				enumerable = InternalController.IOSystem.Buses;
				// The collection is built inside the context because the factory enumerates the
				// internal bus list while it runs.
				return _busFactory.Create(enumerable);
			}
		}
		
		public Unit GetUnit(string name)
		{
			Argument.CheckString(name, "name", "BadSignalName");			
			using (CurrentContext)
			{
				Unit unit = null;
				DRAVEVIO.Robotics.Controllers.Internal.IOUnitInternal uInternal = InternalController.IOSystem.Units.Find(name);
				if (uInternal != null)
				{
					unit = _unitFactory.Create(name, uInternal);	
				}
				return unit;
			}
		}		
		
		public UnitCollection GetUnits()
		{			
			System.Collections.IEnumerable enumerable = null;
			using (CurrentContext)
			{				
				enumerable = InternalController.IOSystem.Units;
				return _unitFactory.Create(enumerable);
			}
		}
		
		/// <summary>
		/// Maps each IOFilterTypes flag to the IOSignalTypes flag of the same name and leaves out
		/// Common and System. For example, Input | Analog becomes IOSignalTypes.Input |
		/// IOSignalTypes.Analog.
		/// </summary>
		private IOSignalTypes Convert(IOFilterTypes filter)
		{
			IOSignalTypes ioSignalTypes = IOSignalTypes.None;
			if ((filter & IOFilterTypes.Input) == IOFilterTypes.Input)
			{
				ioSignalTypes |= IOSignalTypes.Input;
			}
			if ((filter & IOFilterTypes.Output) == IOFilterTypes.Output)
			{
				ioSignalTypes |= IOSignalTypes.Output;
			}
			if ((filter & IOFilterTypes.Digital) == IOFilterTypes.Digital)
			{
				ioSignalTypes |= IOSignalTypes.Digital;
			}
			if ((filter & IOFilterTypes.Analog) == IOFilterTypes.Analog)
			{
				ioSignalTypes |= IOSignalTypes.Analog;
			}
			if ((filter & IOFilterTypes.Group) == IOFilterTypes.Group)
			{
				ioSignalTypes |= IOSignalTypes.Group;
			}
			if ((filter & IOFilterTypes.Unit) == IOFilterTypes.Unit)
			{
				ioSignalTypes |= IOSignalTypes.Unit;
			}
			return ioSignalTypes;
		}
	}
}
