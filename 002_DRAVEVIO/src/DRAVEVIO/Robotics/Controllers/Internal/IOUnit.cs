/*
 * Represents one named IO unit of a controller's IO system, bound to a fixed URL. State reads,
 * subscription and event unpacking borrow an IOUnit adapter from the controller's shared UnitPool
 * for that URL. The using block disposes the adapter when each call ends. Address, bus and type
 * are instead looked up by the unit's name through a new DAL.IO.IOUnit on every read. Nothing is
 * cached between calls, so every read goes back to the controller.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using DRAVEVIO.Robotics.Controllers;
    using DRAVEVIO.Robotics.Controllers.Internal.DAL.IO;
    using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
    using System;
    using System.ComponentModel;

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class IOUnit : NamedObject, IUrlBoundObject
    {
        private Controller _controller;
        private Url _url;
        private ObjectPool<Adapters.IOUnit, Url> _unitPool;

        public IOUnit(IOSystem system, string name, Url url) : base(name)
        {
            this._controller = system.Controller;
            // The pool reference is taken once from the adapter cache; GetAdapter draws from it
            // keyed by this unit's URL.
            this._unitPool = this._controller.AdapterCache.UnitPool;
            this._url = url;
        }

        /// <summary>
        /// Returns the adapter's cookie; passing it to Unsubscribe detaches the handler.
        /// </summary>
        public uint Subscribe(Adapters.EventId eventID, object sender, EventHandler handler, bool highPriority)
        {
            using (Adapters.IOUnit adapter = this.GetAdapter())
            {
                return adapter.Subscribe(eventID, sender, handler, highPriority);
            }
        }

        /// <summary>
        /// Fills new event arguments from a pooled adapter for this unit's URL. The signal variant
        /// below follows the same steps.
        /// </summary>
        public UnitStateChangedEventArgs UnpackUnitStateChanged()
        {
            using (Adapters.IOUnit adapter = this.GetAdapter())
            {
                UnitStateChangedEventArgs args = new UnitStateChangedEventArgs();
                args.Unpack(adapter);
                return args;
            }
        }

        public UnitSignalChangedEventArgs UnpackUnitSignalChanged()
        {
            using (Adapters.IOUnit adapter = this.GetAdapter())
            {
                UnitSignalChangedEventArgs args = new UnitSignalChangedEventArgs();
                args.Unpack(adapter);
                return args;
            }
        }

        public void Unsubscribe(uint cookie)
        {
            using (Adapters.IOUnit adapter = this.GetAdapter())
            {
                adapter.Unsubscribe(cookie);
            }
        }

        public string Address
        {
            get
            {
                // A new DAL object is created and disposed on each read, so repeated reads repeat
                // the lookup by name.
                using (DAL.IO.IOUnit unit = new DAL.IO.IOUnit(this._controller))
                {
                    return unit.GetAddress(base.Name);
                }
            }
        }

        public string Bus
        {
            get
            {
                using(DAL.IO.IOUnit unit = new DAL.IO.IOUnit(this._controller))
                {
                    return unit.GetBus(base.Name);
                }
            }
        }

        public Controller Controller
        {
            get
            {
                return this._controller;
            }
        }

        /// <summary>
        /// Logical and physical state come from separate GetState calls, so reading both can
        /// reflect two different moments.
        /// </summary>
        public IOUnitLogicalState GetLogicalState()
        {
            using (Adapters.IOUnit adapter = this.GetAdapter())
            {
                Adapters.IOUnitStateInfo stateInfo = adapter.GetState();
                return new IOUnitLogicalState(stateInfo.LogicalValue);
            }
        }

        public IOUnitPhysicalState GetPhysicalState()
        {
            using (Adapters.IOUnit adapter = this.GetAdapter())
            {
                Adapters.IOUnitStateInfo stateInfo = adapter.GetState();
                return new IOUnitPhysicalState(stateInfo.PhysicalValue);
            }
        }

        private Adapters.IOUnit GetAdapter()
        {
            return this._unitPool.GetObject(this._url);
        }

        public string Type
        {
            get
            {
                using (DAL.IO.IOUnit unit = new DAL.IO.IOUnit(this._controller))
                {
                    return unit.GetType(base.Name);
                }
            }
        }

        public virtual Url Url
        {
            get
            {
                return this._url;
            }
            // The URL is fixed at construction; assigning it always throws
            // InvalidOperationException.
            set
            {
                throw new InvalidOperationException();
            }
        }
    }
}
