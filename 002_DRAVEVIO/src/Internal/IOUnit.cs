using System;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using Adapters;

namespace Internal
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class IOUnit : NamedObject, IUrlBoundObject

    {
        #region Private members

        private ControllerInternal _controller;
        private Url _url;

        private ObjectPool<Adapters.IOUnit, Url> _unitPool;
        #endregion Private members

        #region Constructor

        public IOUnit(IOSystem system, string name, Url url)
            : base(name)
        {
            _controller = system.Controller;
            _unitPool = _controller.AdapterCache.UnitPool;
            _url = url;
        }

        #endregion //Constructor

        #region Properties

        public ControllerInternal Controller
        {
            get { return _controller; }
        }
        #region IUrlBoundObject Members

        public virtual Url Url
        {
            get { return _url; }
            // The URL is fixed at construction, and any attempt to set it throws.
            set { throw new InvalidOperationException(); }
        }

        #endregion
        public string Type
        {
            get
            {
                // Each read opens and disposes its own data-access object, so the value is read
                // fresh every time.
                using(Internal.DAL.IOUnit unit = new Internal.DAL.IOUnit(_controller))
                    return unit.GetType(Name);
            }
        }

        public string Bus
        {
            get
            {
                using (Internal.DAL.IOUnit unit = new Internal.DAL.IOUnit(_controller))
                    return unit.GetBus(Name);
            }
        }
        public string Address
        {
            get
            {
                using(Internal.DAL.IOUnit unit = new Internal.DAL.IOUnit(_controller))
                    return unit.GetAddress(Name);
            }
        }

        #endregion //Properties

        #region Additional members

        #region State Methods

        //Get physical state
        public IOUnitPhysicalState GetPhysicalState()
        {
            // Each call gets a pooled adapter and disposes it on return; the state is not cached
            // between calls.
            using (Adapters.IOUnit adapter = GetAdapter())
            {
                IOUnitStateInfo state = adapter.GetState();
                IOUnitPhysicalState physState =
                    new IOUnitPhysicalState(state.PhysicalValue);
                return physState;
            }
        }

	//Get Logical state
        public IOUnitLogicalState GetLogicalState()
        {
            using (Adapters.IOUnit adapter = GetAdapter())
            {
                IOUnitStateInfo state = adapter.GetState();
                IOUnitLogicalState logState =
                    new IOUnitLogicalState(state.LogicalValue);
                return logState;
            }
        }

        #endregion State Methods

        //Get adapter for _url IO unit object.
        private Adapters.IOUnit GetAdapter()
        {
            return _unitPool.GetObject(_url);
        }

        #region Event functions

        public uint Subscribe(EventId eventID, Object sender, EventHandler handler, bool highPriority)
        {
            // The cookie returned here is what Unsubscribe needs later. The adapter used is
            // disposed right after subscribing.
            using (Adapters.IOUnit adapter = GetAdapter())
            {
                return adapter.Subscribe(eventID, sender, handler, highPriority);
            }
        }

        /// <summary>
        /// This reads the pending unit-state event data from a fresh pooled adapter, so it must be
        /// called while handling that event.
        /// </summary>
        public UnitStateChangedEventArgs UnpackUnitStateChanged()
        {
            using (Adapters.IOUnit adapter = GetAdapter())
            {
                UnitStateChangedEventArgs unittatechange = new UnitStateChangedEventArgs();
                unittatechange.Unpack(adapter);
                return unittatechange;
            }
        }

        /// <summary>
        /// This reads the pending signal-change event data from a fresh pooled adapter, so it must
        /// be called while handling that event.
        /// </summary>
        public UnitSignalChangedEventArgs UnpackUnitSignalChanged()
        {
            using (Adapters.IOUnit adapter = GetAdapter())
            {
                UnitSignalChangedEventArgs unitchange = new UnitSignalChangedEventArgs();
                unitchange.Unpack(adapter);
                return unitchange;
            }
        }

        public void Unsubscribe(uint cookie)
        {
            using (Adapters.IOUnit adapter = GetAdapter())
                adapter.Unsubscribe(cookie);
        }

        #endregion //Event functions

        #endregion //Additional members

    }
}
