/*
 * Represents one named controller I/O signal and forwards reads, writes, pulses and event
 * subscriptions to an adapter. The adapter is taken from the controller's signal pool by the
 * signal's URL for the length of a single call and disposed at the end of it. Range and unit
 * values come instead from a DAL object created for each read. The signal type is fetched once and
 * cached. Equality and hashing use only the signal name.
 */
using System;
using System.ComponentModel;

using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using Adapters = DRAVEVIO.Robotics.Controllers.Adapters;
using DAL_IO = DRAVEVIO.Robotics.Controllers.Internal.DAL.IO;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class IOSignal : NamedObject, IUrlBoundObject
    {
        #region IUrlBoundObject Members
        /// <summary>
        /// The URL is fixed at construction; setting it always throws InvalidOperationException.
        /// </summary>
        public virtual Url Url 
        {
            get { return _url; }
            set { throw new InvalidOperationException(); }
        }
        #endregion

        #region Members

        private Controller _controller;
        /// <summary>
        /// Cached signal type; Undefined means it has not been fetched from the adapter yet.
        /// </summary>
        private Adapters.IOSignalTypes _type;
        private Url _url;
        /// <summary>
        /// Pool shared through the controller's adapter cache and keyed by the signal URL.
        /// </summary>
        private ObjectPool<Adapters.IOSignal, Url> _signalPool;
        #endregion

        #region Constructor & Initialization
        public IOSignal(IOSystem system, String name, Url url)
            : base(name)
        {
            _controller = system.Controller;
            _signalPool = _controller.AdapterCache.SignalPool;
            _url = url;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Asks the adapter only while the cache holds Undefined. If the adapter itself reports
        /// Undefined, the next read asks again.
        /// </summary>
        public Adapters.IOSignalTypes Type
        {
            get 
            {
                Adapters.IOSignalTypes type = _type;

                if (Adapters.IOSignalTypes.Undefined == type)
                {
                    using (Adapters.IOSignal a = GetAdapter())
                    {
                        type = a.GetSignalType();
                        _type = type;
                    }
                }

                return type;
            }
        }

        public Controller Controller
        {
            get { return _controller; }
        }

        /// <summary>
        /// Not cached: each read opens a new DAL object for the controller and looks the value up
        /// by signal name. MinValue and Unit work the same way.
        /// </summary>
        public float MaxValue
        {
            get 
            {
                using (DAL_IO.IOSignal dal = new Controllers.Internal.DAL.IO.IOSignal(this._controller))
                {
                    return dal.GetMaxValue(this.Name);
                }
            }
        }

        public float MinValue
        {
            get
            {
                using (DAL_IO.IOSignal dal = new Controllers.Internal.DAL.IO.IOSignal(this._controller))
                {
                    return dal.GetMinValue(this.Name);
                }
            }
        }

        public System.String Unit
        {
            get
            {
                using (DAL_IO.IOSignal dal = new Controllers.Internal.DAL.IO.IOSignal(this._controller))
                {
                    return dal.GetUnit(this.Name);
                }
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Compares names with String.CompareTo, which is case- and culture-sensitive. So this does
        /// not agree with the case-insensitive lookup in IOSignalCollection.Find.
        /// </summary>
        public bool Equals(IOSignal signal)
        {
            // If parameter is null return false.
            if ((object)signal == null)
            {
                return false;
            }

            // Return true if the fields match:
            return Name.CompareTo(signal.Name) == 0;
        }

        public override bool Equals(Object obj)
        {
            // If parameter is null return false.
            if (obj == null)
            {
                return false;
            }

            // If parameter cannot be cast to IOSignal return false.
            IOSignal signal = obj as IOSignal;
            if ((object)signal == null)
            {
                return false;
            }

            // Return true if the fields match:
            return Equals(signal);
        }

        /// <summary>
        /// Hashes only the name, the same field Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        /// <summary>
        /// Builds the public state from the logical value, the blocked flag, and the value's
        /// quality cast numerically to SignalQuality.
        /// </summary>
        public SignalState GetSignalState()
        {
            using (Adapters.IOSignal a = GetAdapter())
            {
                Adapters.IOSignalStateInfo si = a.GetState();
                Adapters.IOSignalValue lv = si.LogicalValue;
                // convert to public state
                SignalState state = new SignalState(lv.Value, si.Blocked, (SignalQuality)lv.Quality);
                return state;
            }
        }

        public uint GetGroupMaxValue()
        {
            DAL_IO.IOSignal.UnitMap map;
            using (DAL_IO.IOSignal dal = new DAL_IO.IOSignal(this.Controller))
            {
                string mapType = "UnitMap";
                if (this._controller.RobotWare.Current.Version >= new Version(6, 0, 0, 0))
                {
                    mapType = "DeviceMap";
                }
                map = dal.GetUnitMap(Name, mapType);
            }
            {
                // The bit range is inclusive. For example, Lower 0 and Upper 7 give 8 bits, 2^8 =
                // 256, so the maximum is 255. 2^32 does not fit in uint, so it is computed in
                // ulong.
                int datasize = map.Upper - map.Lower + 1;
                {
                    ulong groupMax = 1UL << datasize;
                    return (uint)(groupMax - 1);
                }
            }
        }

        public float GetValue()
        {
            using (Adapters.IOSignal a = GetAdapter())
            {
                return a.GetValue();
            }
        }

        public uint GetDigitalValue()
        {
            using (Adapters.IOSignal a = GetAdapter())
            {
                return a.GetDigitalValue();
            }
        }

        public void Invert(bool inputAsPhysical)
        {
            using (Adapters.IOSignal a = GetAdapter())
            {
                a.Invert(inputAsPhysical);
            }
        }

        /// <summary>
        /// Passes a duration of 0 to the adapter's Pulse.
        /// </summary>
        public void Pulse(bool inputAsPhysical)
        {
            using (Adapters.IOSignal a = GetAdapter())
            {
                a.Pulse(0, inputAsPhysical);
            }
        }

        public void Pulse(int duration, bool inputAsPhysical)
        {
            using (Adapters.IOSignal a = GetAdapter())
            {
                a.Pulse(duration, inputAsPhysical);
            }
        }

        public void SetValue(float value, bool isDigital, bool inputAsPhysical)
        {
            using (Adapters.IOSignal a = GetAdapter())
            {
                a.SetValue(value, isDigital, inputAsPhysical);
            }
        }

        public void SetDigitalValue(uint value, bool inputAsPhysical)
        {
            using (Adapters.IOSignal a = GetAdapter())
            {
                a.SetDigitalValue(value, inputAsPhysical);
            }
        }

        #endregion

        #region Helpers
        private Adapters.IOSignal GetAdapter()
        {
            return _signalPool.GetObject(_url);
        }
        #endregion

        #region Events
        /// <summary>
        /// High priority reaches the adapter as true and any other priority as false. The returned
        /// cookie is what Unsubscribe needs to remove this handler.
        /// </summary>
        public uint Subscribe(Adapters.EventId eventID, object sender, EventHandler<Adapters.IOSignalStateInfo> handler, EventPriority eventPriority)
        {
            using (Adapters.IOSignal a = GetAdapter())
            {
                return a.Subscribe(eventID, sender, handler, eventPriority == EventPriority.High);
            }
        }

        public void Unsubscribe(uint cookie)
        {
            using (Adapters.IOSignal a = GetAdapter())
            {
                a.Unsubscribe(cookie);
            }
        }
        #endregion
    }
}
