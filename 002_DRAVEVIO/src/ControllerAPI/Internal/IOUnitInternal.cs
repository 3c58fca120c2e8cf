/*
 * Represents one IO unit. Name, URL and bus are fixed at construction, while type, address and
 * states are read from the controller on every access, with nothing cached.
 */
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using System;
using System.ComponentModel;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]

    internal class IOUnitInternal : NamedObject, IUrlBoundObject
    {
        private ControllerInternal _controller;
        private Url _url;
        private string _bus;

        public IOUnitInternal(IOSystemInternal system, string name, Url url, string bus)
          : base(name)
        {
            this._controller = system.ControllerInternal;
            this._url = url;
            this._bus = bus;
        }

        public ControllerInternal Controller
        {
            get
            {
                return this._controller;
            }
        }

        /// <summary>
        /// The URL is read-only in practice: the setter always throws InvalidOperationException.
        /// </summary>
        public virtual Url Url
        {
            get
            {
                return this._url;
            }
            set
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Opens a new DAL object per read and looks the unit up by Name; Address below works the
        /// same way.
        /// </summary>
        public string Type
        {
            get
            {
                using (DAL.IOUnit ioUnit = new DAL.IOUnit(this._controller))
                    return ioUnit.GetType(this.Name);
            }
        }

        public string Bus
        {
            get
            {
                return this._bus;
            }
        }

        public string Address
        {
            get
            {
                using (DAL.IOUnit ioUnit = new DAL.IOUnit(this._controller))
                    return ioUnit.GetAddress(this.Name);
            }
        }

        /// <summary>
        /// Each call builds a new adapter and reads the state anew, so a physical and a logical
        /// state fetched by two calls may come from different moments.
        /// </summary>
        public IOUnitPhysicalState GetPhysicalState()
        {
            return new IOUnitPhysicalState(this.GetAdapter().GetState().PhysicalValue);
        }

        public IOUnitLogicalState GetLogicalState()
        {
            return new IOUnitLogicalState(this.GetAdapter().GetState().LogicalValue);
        }

        private Adapters.IOUnitAdapter GetAdapter()
        {
            return new Adapters.IOUnitAdapter(this._controller, this._url);
        }
    }
}
