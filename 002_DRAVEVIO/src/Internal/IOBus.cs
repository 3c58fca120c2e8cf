using System;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using Adapters;

namespace Internal
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class IOBus : NamedObject, IUrlBoundObject

    {
        #region Private members

        private ControllerInternal _controller;
        private Url _url;
        private ObjectPool<Adapters.IOBus, Url> _busPool;
        #endregion Private members

        #region Constructor

        public IOBus(IOSystem system, string name, Url url)
            : base(name)
        {
            _controller = system.Controller;
            _busPool = _controller.AdapterCache.BusPool;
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
                using (Internal.DAL.IOBus bus = new Internal.DAL.IOBus(_controller))
                    return bus.GetType(Name);
            }
        }

        public IOBusPhysicalState PhysState
        {
            get
            {
                // A pooled adapter for the URL is taken and disposed after each read; the state is
                // not cached.
                using (Adapters.IOBus adapter = GetAdapter())
                {
                    IOBusStateInfo state = adapter.GetState();
                    IOBusPhysicalState physState =
                        new IOBusPhysicalState(state.PhysicalValue);
                    return physState;
                }
            }
        }

        public IOBusLogicalState LogState
        {
            get
            {
                // A pooled adapter for the URL is taken and disposed after each read; the state is
                // not cached.
                using (Adapters.IOBus adapter = GetAdapter())
                {
                    IOBusStateInfo state = adapter.GetState();
                    IOBusLogicalState logState =
                        new IOBusLogicalState(state.LogicalValue);
                    return logState;
                }
            }
        }

        #endregion //Properties

        #region Additional members

        //Get adapter for _url IO bus object.
        private Adapters.IOBus GetAdapter()
        {
            return _busPool.GetObject(_url);
        }

        #endregion //Additional members

    }
}
