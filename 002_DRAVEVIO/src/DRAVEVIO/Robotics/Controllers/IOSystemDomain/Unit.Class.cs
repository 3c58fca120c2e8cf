/*
 * Wraps an internal I/O unit record and exposes its type, bus, address and physical and logical
 * state, reading each value inside the controller's current context. Change notifications are
 * registered with the controller's event server, keyed by the unit's bus and internal unit name.
 * The StateChanged and SignalChanged events route through the public subscribe and unsubscribe
 * methods with Normal priority. The constructor leaves the internal unit unset, so InternalUnit
 * must be assigned before any property or subscription is used.
 */
using DRAVEVIO.Robotics.Controllers;
using System;
using ControllerAPI = DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.Controllers.IOSystemDomain
{

    /// <summary>
    /// Represents a group of related I/O signals that share a common physical address on the I/O bus. 
    /// </summary>
    [System.CLSCompliant(true)]
    public class Unit : SDKControllerBoundBase, INamedObject
    {
        /// <summary>
        /// Assigned only through InternalUnit; null until that setter runs.
        /// </summary>
        private DRAVEVIO.Robotics.Controllers.Internal.IOUnitInternal _unit;

        protected internal Unit(Controller controller, string name): base (controller, name)
        {
        }

        /// <summary>
        /// The getters and subscribe methods dereference this value without a null check, so it
        /// must be set first.
        /// </summary>
        internal DRAVEVIO.Robotics.Controllers.Internal.IOUnitInternal InternalUnit
        {
            get { return this._unit; }
            set { this._unit = value; }
        }

        public virtual string Type
        {
            get
            {
                // CurrentContext is disposed when the using block exits, even if reading the value
                // throws.
                using (CurrentContext)
                {
                    return InternalUnit.Type;
                }
            }
        }

        public virtual string Bus
        {
            get
            {
                using (CurrentContext)
                {
                    return InternalUnit.Bus;
                }
            }
        }

        public virtual string Address
        {
            get
            {
                using (CurrentContext)
                {
                    return InternalUnit.Address;
                }
            }
        }

        public virtual IOUnitPhysicalState PhysicalState
        {
            get
            {
                using (CurrentContext)
                {
                    // Fetched from the internal unit on every access; this class stores nothing.
                    return InternalUnit.GetPhysicalState();
                }
            }
        }

        public virtual IOUnitLogicalState LogicalState
        {
            get
            {
                using (CurrentContext)
                {
                    return InternalUnit.GetLogicalState();
                }
            }
        }

        /// <summary>
        /// Bus is read through its context-wrapped getter, but this method does not itself enter
        /// CurrentContext; the event accessors do.
        /// </summary>
        public void SubscribeStateChange(EventHandler<UnitStateChangedEventArgs> handler, EventPriority priority)
        {
            InternalController.EventServer.SubscribeIOUnitState(this, this.Bus, this._unit.Name, priority, handler);
        }

        /// <summary>
        /// Only the handler is passed, so the event server identifies the subscription by handler
        /// alone.
        /// </summary>
        public void UnsubscribeStateChange(EventHandler<UnitStateChangedEventArgs> handler)
        {
            InternalController.EventServer.UnubscribeIOUnitState(handler);
        }

        public void SubscribeSignalChange(EventHandler<UnitSignalChangedEventArgs> handler, EventPriority priority)
        {
            InternalController.EventServer.SubscribeIOUnitBit(this, this.Bus, this._unit.Name, priority, handler);
        }

        public void UnsubscribeSignalChange(EventHandler<UnitSignalChangedEventArgs> handler)
        {
            InternalController.EventServer.UnsubscribeIOUnitBit(handler);
        }

        /// <summary>
        /// Handlers added here always get EventPriority.Normal; call SubscribeStateChange directly
        /// for another priority.
        /// </summary>
        public event EventHandler<UnitStateChangedEventArgs> StateChanged
        {
            add
            {
                using (CurrentContext)
                {
                    SubscribeStateChange(value, EventPriority.Normal);
                }
            }
            remove
            {
                using (CurrentContext)
                {
                    this.UnsubscribeStateChange(value);
                }
            }
        }


        /// <summary>
        /// Follows the same pattern as StateChanged, but for signal changes within the unit.
        /// </summary>
        public event EventHandler<UnitSignalChangedEventArgs> SignalChanged
        {
            add
            {
                using (CurrentContext)
                {
                    SubscribeSignalChange(value, EventPriority.Normal);
                }
            }
            remove
            {
                using (CurrentContext)
                {
                    this.UnsubscribeSignalChange(value);
                }
            }
        }
    }
}
