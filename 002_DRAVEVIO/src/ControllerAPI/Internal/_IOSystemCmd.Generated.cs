/*
 * Wraps a controller's IO buses and signals by name and URL, with list-backed collections that
 * find them by name. The wrappers keep only the controller and URL. Each property or method builds
 * a new adapter or DAL object for the call, so every read queries the controller again. The one
 * exception is a signal's type, which is kept once a value other than the enum default comes back.
 * Bus lookup by name is case-sensitive; signal lookup ignores case.
 */
using System;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using Resources = DRAVEVIO.Robotics.Controllers.Properties.Resources;
using Adapter = global::Adapters;
using DAL = DRAVEVIO.Robotics.Controllers.Internal.DAL;
using DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.Internal 
{
	using System;

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class IOBusInternal : DRAVEVIO.Robotics.Controllers.NamedObject, IUrlBoundObject
    {
		public IOBusInternal(IOSystemInternal system, String name, DRAVEVIO.Robotics.Url url) : base(name)	
        {
			// The IO system itself is not kept; only its controller is.
			_controller = system.ControllerInternal;
			_url = url;
        }

		public ControllerInternal Controller
		{
			get { return _controller; }
		}

		public virtual DRAVEVIO.Robotics.Url Url
		{
			get { return _url; }
			// The URL is fixed at construction; assigning it always throws
			// InvalidOperationException.
			set { throw new InvalidOperationException(); }
		}

        public string Type
        {
            get
            {
                // A DAL object is created for each read and disposed right after, so the bus type
                // is never cached.
                using (DAL.IOBus bus = new DAL.IOBus(_controller))
                {
                    return bus.GetType(Name);
                }                
            }
        }

		public IOBusPhysicalState PhysState
		{
		    get
		    {
				// Each state property calls the adapter separately, so reading PhysState and then
				// LogState makes two calls that may reflect different moments.
				Adapter.IOBusStateInfo info = GetAdapter().GetState();
				return new IOBusPhysicalState(info.PhysicalValue);
		    }
		}

		public IOBusLogicalState LogState
		{
			get
			{
				Adapter.IOBusStateInfo info = GetAdapter().GetState();
				return new IOBusLogicalState(info.LogicalValue);
			}
		}

		Adapter.IOBusAdapter GetAdapter()
		{
			// Returns a new adapter on every call; none is stored.
			return new Adapter.IOBusAdapter(this.Controller, _url);
		}

		private ControllerInternal _controller;

		private DRAVEVIO.Robotics.Url _url;
	}

    /// <summary>
	///Strongly-typed collection of IOBusInternal objects.
	///</summary> 
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class IOBusCollection : EnumerableTCollectionBase<DRAVEVIO.Robotics.Controllers.IOSystemDomain.Bus>
	{
		public IOBusInternal this[int index]
		{
			// The cast throws InvalidCastException if the item at that index is not an
			// IOBusInternal.
			get { return (IOBusInternal)this.List[index]; }
			set { this.List[index] = value;}
		}

		public int Add(IOBusInternal value)
		{
			return this.List.Add(value);
		}

		public IOBusInternal Find(string name)
		{
			// Linear search that compares names with ==, which is ordinal and case-sensitive. The
			// first match wins, and null means none.
			for (int i = 0; i < this.List.Count; i++)
			{
				IOBusInternal bus = (IOBusInternal) this.List[i];
				if (bus.Name == name)
					return bus;
			}
			return null;
		}

		public int IndexOf(IOBusInternal value)
		{
			return this.List.IndexOf(value);
		}

		public void Insert(int index, IOBusInternal value)
		{
			this.List.Insert(index, value);
		}

		public void Remove(IOBusInternal value)
		{
			this.List.Remove(value);
		}

        public bool Contains(IOBusInternal value)
        {
            return this.List.Contains(value);
        }
	}
}

namespace DRAVEVIO.Robotics.Controllers.Internal 
{
	using System;

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class IOSignalInternal : DRAVEVIO.Robotics.Controllers.NamedObject, IUrlBoundObject
    {
		public IOSignalInternal(IOSystemInternal system, string name, DRAVEVIO.Robotics.Url url) : base(name)
		{
			_controller = system.ControllerInternal;
			_url = url;
		}

		public ControllerInternal Controller
		{
			get { return _controller; }
		}

        public float MaxValue
        {
            get
            {
                // Each read opens and disposes a DAL signal object and asks it by name.
                using (DAL.IOSignal signal = new DAL.IOSignal(_controller))
                {
                    return signal.GetMaxValue(this.Name);
                }                
            }
        }

        public float MinValue
        {
            get
            {
                using (DAL.IOSignal signal = new DAL.IOSignal(_controller))
                {
                    return signal.GetMinValue(this.Name);
                }                                
            }
        }
		
        public Adapter.IOSignalTypes Type
        {
			get{
				Adapter.IOSignalTypes type = _type;
				// The enum's default value marks a type not yet fetched. If the adapter itself
				// returns that value, it is fetched again on every read.
				if (type == default(Adapter.IOSignalTypes))
				{
					type = GetAdapter().GetSignalType();
					_type = type;
				}
				return type;
				}
		}

		public virtual DRAVEVIO.Robotics.Url Url
		{
			get { return _url; }
			set { throw new InvalidOperationException(); }
		}

		public string Unit
		{
			get
			{
				using (DAL.IOSignal signal = new DAL.IOSignal(_controller))
				{
					return signal.GetUnit(this.Name);                    
				}
			}
		}

		public bool Equals(IOSignalInternal signal)
		{
			// Signals match by name alone through String.CompareTo, which compares using the
			// current culture; a null argument gives false.
			return signal != null && this.Name.CompareTo(signal.Name) == 0;
		}

		public override bool Equals(object obj)
		{
			// Any object that is not an IOSignalInternal becomes null here and so compares
			// unequal.
			IOSignalInternal signal = obj as IOSignalInternal;
			return Equals(signal);
		}

		public override int GetHashCode()
		{
			return this.Name.GetHashCode();
		}

        /// <summary>
        /// Returns the current state of this signal
        /// </summary>
        public SignalState GetSignalState()
        {
            Adapter.IOSignalStateInfo adapterState = GetAdapter().GetState();
            Adapter.IOSignalValue logicalValue     = adapterState.LogicalValue;

            // Value and quality come from the logical value and Blocked from the state itself.
            // Quality is converted by a plain cast between the two enums.
            return new SignalState(logicalValue.Value, 
                                   adapterState.Blocked, 
                                   (SignalQuality)logicalValue.Quality);
        }

        /// <summary>
        /// Returns the max value that can be contained in a group signal. 
        /// In binary that number will be all ones (1) for the total number of bits.
        /// </summary>
        public uint GetGroupMaxValue()
        {
            DAL.IOSignal.UnitMap unitMap;
            using (DAL.IOSignal ioSignal = new DAL.IOSignal(this.Controller))
            {
                unitMap = ioSignal.GetUnitMap(this.Name);
            }
            // Bit count from an inclusive range: Lower 0 and Upper 7 give 8 bits, so the mask is
            // (1 << 8) - 1 = 255.
            int size = unitMap.Upper - unitMap.Lower + 1;
            // For 32 bits, 2^32 does not fit in uint, so the mask is computed in ulong; sizes up
            // to 32 are exact.
            return (uint)((1UL << size) - 1);
        }

        /// <summary>
        /// Gets the currently stored analog value.
        /// </summary>
		public float GetValue()
		{
			return GetAdapter().GetValue();
		}

        /// <summary>
        /// Gets the currently stored digital value.
        /// </summary>
		public uint GetDigitalValue()
		{
			return GetAdapter().GetDigitalValue();
		}

        public void Invert(bool inputAsPhysical, bool log)
		{
            GetAdapter().Invert(inputAsPhysical, log);
		}

        public void Pulse(bool inputAsPhysical, bool log)
        {
            // This overload passes a duration of 0 to the adapter.
            GetAdapter().Pulse(0, inputAsPhysical, log);
        }

        public void Pulse(int duration, bool inputAsPhysical, bool log)
        {
            GetAdapter().Pulse(duration, inputAsPhysical, log);
        }

        /// <summary>
        /// Sets the value of a signal.
        /// </summary>
        public void SetValue(float value, bool isDigital, bool inputAsPhysical, bool log)
        {            
            // isDigital, inputAsPhysical and log are passed to the adapter unchanged.
            GetAdapter().SetValue(value, isDigital, inputAsPhysical, log);
        }

        /// <summary>
        /// Sets the the value of a group signal.
        /// </summary>
        public void SetDigitalValue(uint value, bool inputAsPhysical, bool log)
        {        
            GetAdapter().SetDigitalValue(value, inputAsPhysical, log);
        }

		Adapter.IOSignalAdapter GetAdapter()
		{
			return new Adapter.IOSignalAdapter(_controller, _url);
		}

		private ControllerInternal _controller;
		/// <summary>
		/// Cached signal type; holds the enum default until the Type getter first fetches it.
		/// </summary>
		private Adapter.IOSignalTypes _type;
		private DRAVEVIO.Robotics.Url _url;
	}

    /// <summary>
	///Strongly-typed collection of IOSignalInternal objects.
	///</summary> 
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class IOSignalCollection : EnumerableTCollectionBase<IOSignalInternal>
	{
		public IOSignalInternal this[int index]
		{
			get { return (IOSignalInternal)this.List[index]; }
			set { this.List[index] = value;}
		}

		public int Add(IOSignalInternal value)
		{
			return this.List.Add(value);
		}

		public IOSignalInternal Find(string name)
		{
			for (int i = 0; i < this.List.Count; i++)
			{
				IOSignalInternal sig = (IOSignalInternal) this.List[i];
				// Unlike IOBusCollection.Find, names match with an ordinal comparison that ignores
				// case, and the first such match is returned.
				if (String.Equals(sig.Name, name, StringComparison.OrdinalIgnoreCase))
					return sig;
			}
			return null;
		}

		public int IndexOf(IOSignalInternal value)
		{
			return this.List.IndexOf(value);
		}

		public void Insert(int index, IOSignalInternal value)
		{
			this.List.Insert(index, value);
		}

		public void Remove(IOSignalInternal value)
		{
			this.List.Remove(value);
		}

        public bool Contains(IOSignalInternal value)
        {
            return this.List.Contains(value);
        }
	}
}
