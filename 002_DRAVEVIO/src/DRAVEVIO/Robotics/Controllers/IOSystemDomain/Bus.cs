/*
 * Wraps a controller's internal I/O bus records as public Bus objects. BusFactory attaches each
 * internal bus right after constructing its Bus, and Bus then reads Type and its physical and
 * logical state from that record inside the controller's current context. IOBusPhysicalState and
 * IOBusLogicalState are read-only wrappers around single internal state values. BusCollection is a
 * typed list that the factory fills in enumeration order.
 */
using System;
using DRAVEVIO.Robotics.Controllers;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.IOSystemDomain
{
	public struct IOBusPhysicalState
	{
		private DRAVEVIO.Robotics.Controllers.Internal.IOBusPhysState _physState;

		internal IOBusPhysicalState(DRAVEVIO.Robotics.Controllers.Internal.IOBusPhysState physState)
		{
			_physState = physState;
		}
		
		public DRAVEVIO.Robotics.Controllers.Internal.IOBusPhysState PhysicalState
		{
			get
			{
				return _physState;
			}
		}	
	}
	
	public struct IOBusLogicalState
	{
		private DRAVEVIO.Robotics.Controllers.Internal.IOBusLogState _logState;

		internal IOBusLogicalState(DRAVEVIO.Robotics.Controllers.Internal.IOBusLogState logState)
		{
			_logState = logState;
		}
		
		public DRAVEVIO.Robotics.Controllers.Internal.IOBusLogState LogicalState
		{
			get
			{
				return _logState;
			}
		}
	}
	
	public class Bus : SDKControllerBoundBase, INamedObject
	{
		private DRAVEVIO.Robotics.Controllers.Internal.IOBusInternal _bus;
		
		/// <summary>
		/// Must be set before any getter below is used, since each of them reads through it;
		/// BusFactory assigns it straight after construction.
		/// </summary>
		internal DRAVEVIO.Robotics.Controllers.Internal.IOBusInternal InternalBus
		{
			get
			{
				return _bus;
			}
			set
			{
				_bus = value;
			}
		}
		
		
		protected internal Bus(Controller controller, string name): base(controller, name)
		{
		}
		
		public virtual string Type
		{
			get
			{
				// The context is disposed as the getter returns, so the internal read is bracketed
				// by it.
				using (CurrentContext)
				{
					return InternalBus.Type;
				}
			}
		}
		
		public virtual IOBusPhysicalState PhysicalState
		{
			get
			{
				using (CurrentContext)
				{
					return InternalBus.PhysState;
				}
			}
		}
		
		public virtual IOBusLogicalState LogicalState
		{
			get
			{
				using (CurrentContext)
				{
					return InternalBus.LogState;
				}
			}
		}
	}
	
	public class BusCollection : DRAVEVIO.Robotics.Controllers.Internal.EnumerableTCollectionBase<Bus>
	{
		public BusCollection()
		{
		}
		
		/// <summary>
		/// Returns the index at which the underlying list stored the bus.
		/// </summary>
		public int Add(Bus value)
		{
			return List.Add(value);
		}
		public int IndexOf(Bus value)
		{
			return List.IndexOf(value);
		}
		public void Insert(int index, Bus value)
		{
			List.Insert(index, value);
		}
		public bool Contains(Bus value)
		{
			return List.Contains(value);
		}
	}
	
	internal sealed class BusFactory
	{
		private Controller _controller;
		
		public BusFactory(Controller controller)
		{
			_controller = controller;
		}
		
		public Bus Create(string name, DRAVEVIO.Robotics.Controllers.Internal.IOBusInternal internalBus)
		{
			Bus bus = new Bus(_controller, name);
			bus.InternalBus = internalBus;
			return bus;
		}		
		
		/// <summary>
		/// Each element must be an IOBusInternal, or the foreach cast throws InvalidCastException.
		/// Each bus takes its name from the internal record's own Name.
		/// </summary>
		public BusCollection Create(System.Collections.IEnumerable units)
		{
			BusCollection busCollection = new BusCollection();
			foreach (DRAVEVIO.Robotics.Controllers.Internal.IOBusInternal unit in units)
			{
				busCollection.Add(Create(unit.Name, unit)); 
			}
			return busCollection;
		}
	}
}
