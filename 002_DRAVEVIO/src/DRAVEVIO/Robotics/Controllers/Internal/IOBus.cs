/*
 * Represents one named IO bus of a controller and reads its data on each property access, with no
 * caching. Type goes through a short-lived DAL.IO.IOBus keyed by the bus name. PhysState and
 * LogState get an adapter from the controller's bus pool, keyed by this bus's url, and dispose it
 * after one state read. The url is fixed at construction, and setting it throws.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using Adapters = DRAVEVIO.Robotics.Controllers.Internal.Adapters;
using DAL=DRAVEVIO.Robotics.Controllers.Internal.DAL;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>
    /// An <see cref="IOBus"/> represents an Input-Output Bus.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    class IOBus : NamedObject, IUrlBoundObject
    {
        Controller _controller;
        Url _url;
        ObjectPool<Adapters.IOBus, Url> _busPool;

        public IOBus(IOSystem system, string name, Url url)
            : base(name)
        {
            _controller = system.Controller;
            // The pool is taken from the controller's adapter cache once; GetAdapter asks it for
            // the adapter of _url on every state read.
            _busPool = _controller.AdapterCache.BusPool;
            _url = url;
        }
        public Controller Controller
        {
            get
            {
                return _controller;
            }
        }

        public virtual Url Url
        {
            get
            {
                return _url;
            }

            set
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Get the type of the IO-Bus.
        /// </summary>
        public string Type
        {
            get
            {
                // A new configuration reader is created and disposed for every read of Type.
                using (DAL.IO.IOBus ioBusAccess = new DAL.IO.IOBus(_controller))
                {
                    return ioBusAccess.GetType(this.Name);
                }
            }
        }

        /// <summary>
        /// Get the physical state of the IO-Bus.
        /// </summary>
        public IOBusPhysicalState PhysState
        {
            get
            {
                using (Adapters.IOBus ioBusAdapter = GetAdapter())
                {
                    // PhysState and LogState each make their own GetState call, so reading both
                    // can see states from two different moments.
                    Adapters.IOBusStateInfo info = ioBusAdapter.GetState();
                    IOBusPhysicalState PhysState = new IOBusPhysicalState(info.PhysicalValue);
                    return PhysState;
                }
            }
        }

        /// <summary>
        /// Get the logical state of the IO-Bus.
        /// </summary>
        public IOBusLogicalState LogState
        {
            get
            {
                using (Adapters.IOBus ioBusAdapter = GetAdapter())
                {
                    Adapters.IOBusStateInfo info = ioBusAdapter.GetState();
                    IOBusLogicalState LogState = new IOBusLogicalState(info.LogicalValue);
                    return LogState;
                }
            }
        }

        Adapters.IOBus GetAdapter()
        {
            return _busPool.GetObject(_url);
        }
    }
}
