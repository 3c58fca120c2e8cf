using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using Adapters = RobotStudio.Services.RobApi;
using System;
using System.ComponentModel;

namespace Internal
{
    /// <summary>
    /// Represents an IO signal on the controller.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class IOSignal : NamedObject, IUrlBoundObject
    {
        private ControllerInternal _controller;
        private Adapters.IOSignalTypes _type;
        private Url _url;
        private ObjectPool<Adapters.IOSignal, Url> _signalPool;

        /// <summary>
        /// Creates an instance of the IOSignal class from an IOSystem and a name.
        /// </summary>
        /// <param name="system">IOSystem that the IOSignal object belongs to.</param>
        /// <param name="name">Name of the IOSignal object.</param>
        public IOSignal(IOSystem system, string name, Url url)
            : base(name)
        {
            _controller = system.Controller;
            // The pool is captured once here. Each operation below takes a pooled adapter for this
            // URL and returns it through the using block.
            _signalPool = _controller.AdapterCache.SignalPool;
            _url = url;
        }

        //---------- Properties ----------//
        /// <summary>
        /// Controller of this signal.
        /// </summary>
        public ControllerInternal Controller
        {
            get { return _controller; }
        }

        /// <summary>
        /// The IO signal's maximum value, as configured in the 
        /// system parameters.
        /// If the IOSignal is a digital signal, MaxValue/MinValue will be
        /// ignored. The allowed maximum value is the same as GetGroupMaxValue().
        /// For analog signals, there is a range of allowable values.
        /// </summary>
        public float MaxValue
        {
            get
            {
                // Each read opens a short-lived configuration accessor, so the value is never
                // cached and reflects the current system parameters.
                using (Internal.DAL.IOSignal doa = new Internal.DAL.IOSignal(_controller))
                {
                    return doa.GetMaxValue(Name);
                }
            }
        }

        /// <summary>
        /// The IO signal's minimum value, as configured in the 
        /// system parameters.
        /// </summary>
        public float MinValue
        {
            get
            {
                using (Internal.DAL.IOSignal doa = new Internal.DAL.IOSignal(_controller))
                {
                    return doa.GetMinValue(Name);
                }
            }
        }

        /// <summary>
        /// Type of the IO signal, as configured in the 
        /// system parameters.
        /// </summary>
        public Adapters.IOSignalTypes Type
        {
            get
            {
                // Unknown serves as the "not yet read" marker, so a signal whose real type is
                // Unknown queries the adapter on every access.
                if (_type == Adapters.IOSignalTypes.Unknown)
                {
                    using (Adapters.IOSignal adapter = GetAdapter())
                    {
                        this._type = adapter.GetSignalType();
                    }
                }
                return this._type;
            }
        }

        /// <summary>
        /// Returns the URL to the IO signal.
        /// </summary>
        public virtual Url Url
        {
            get { return _url; }
            // The URL is fixed at construction, and any attempt to set it throws.
            set { throw new InvalidOperationException(); }
        }

        /// <summary>
        /// The IO signal's unit, as configured in the 
        /// system parameters.
        /// </summary>
        public string Unit
        {
            get
            {
                using (Internal.DAL.IOSignal doa = new Internal.DAL.IOSignal(_controller))
                {
                    return doa.GetUnit(Name);
                }
            }
        }
               
        /// <summary>
        /// Checks for equality with another IOSignal.
        /// </summary>
        /// <param name="signal">The other IOSignal compare to.</param>
        /// <returns>True if the two IOSignal objects are equal.</returns>
        public bool Equals(IOSignal signal)
        {
            return signal != null && (this.Name.CompareTo(signal.Name) == 0);
        }

        /// <summary>
        /// Checks for equality with another object.
        /// </summary>
        /// <param name="signal">The other object to compare to.</param>
        /// <returns>True if the two objects are equal.</returns>
        public override bool Equals(Object obj)
        {
            IOSignal signal = obj as IOSignal;
            return Equals(signal);
        }

        /// <summary>
        /// Calculates the hash code for the IOSignal object.
        /// </summary>
        /// <returns>The computed hash code, int32.</returns>
        public override int GetHashCode()
        {
            return this.Name.GetHashCode();
        }

        # region Signal value
        /// <summary>
        /// Returns the state of the IO signal.
        /// </summary>
        /// <returns>The state of the IO signal.</returns>
        public SignalState GetSignalState()
        {
            using (Adapters.IOSignal adapter = GetAdapter())
            {
                Adapters.IOSignalStateInfo state = adapter.GetState();
                Adapters.IOSignalValue value = state.LogicalValue;

                SignalState ret = new SignalState(value.Value, state.Blocked, (SignalQuality)value.Quality);
                return ret;
            }
        }

        /// <summary>
        /// Gets the group IOSignal object's maximum decimal value according to the
        /// system parameter UNIT_MAP, index 0.
        /// If the IOSignal is configured as a digital signal but belongs to an analog
        /// unit, returns the maximum value that is allowed by that unit.
        /// </summary>
        /// <returns>
        /// The IOSignal object's maximum allowed decimal value.
        /// </returns>
        public uint GetGroupMaxValue()
        {
            Internal.DAL.IOSignal.UnitMap map = null;
            using (Internal.DAL.IOSignal signal = new Internal.DAL.IOSignal(this.Controller))
            {
                // If current version is smaller than V6.0.
                string unitMapName = "UnitMap";

                // The map attribute name depends on the controller version: "DeviceMap" from 6.0
                // on, "UnitMap" before.
                if (this._controller.RobotWare.Current.Version >= new Version(6, 0, 0, 0))
                {
                    unitMapName = "DeviceMap";
                }

                // Get unit map
                map = signal.GetUnitMap(this.Name, unitMapName);
            }

            // Calculate bits
            int bits = map.Upper - map.Lower + 1;

            // Get decimal values
            ulong maxValue = 1UL << bits;

            return (uint)(maxValue - 1);
        }

        /// <summary>
        /// Gets the value of the IO signal.
        /// </summary>
        /// <returns>Returns the value of the IO signal.</returns>
        public float GetValue()
        {
            using (Adapters.IOSignal adapter = GetAdapter())
            {
                return adapter.GetValue();
            }
        }

        /// <summary>
        /// Gets the value of the IO signal.
        /// </summary>
        /// <returns>Returns the value of the IO signal.</returns>
        public uint GetDigitalValue()
        {
            using (Adapters.IOSignal adapter = GetAdapter())
            {
                return adapter.GetDigitalValue();
            }
        }

        /// <summary>
        /// Inverts the IO signal value of the IO signal object.
        /// </summary>
        /// <param name="inputAsPhysical">This argument is only relevant for input IO signals and if the IO signal is a digital
        /// signal. If set to <c>true</c>, then an input signal will be treated as physical. If set to <c>false</c>, then
        /// an input signal will be treated logically. An output signal is always treated logically. In practice this
        /// means that in the case of a NC input signal value of 0 is converted to 1 and a value of 1 is converted
        /// to 0. However when logical mode is used be sure to consider the physical value too since this may be
        /// different from the logical value.
        /// </param>
        /// <param name="log">If set to <c>true</c> the method will add an entry to the controllers event log.</param>
        public void Invert(bool inputAsPhysical, bool log)
        {
            using (Adapters.IOSignal adapter = GetAdapter())
            {
                adapter.Invert(inputAsPhysical, log);
            }
        }

        /// <summary>
        /// Pulses an IO signal.
        /// </summary>
        /// <param name="inputAsPhysical">This argument is only relevant for input IO signals and if the IO signal is a digital
        /// signal. If set to <c>true</c>, then an input signal will be treated as physical. If set to <c>false</c>, then
        /// an input signal will be treated logically. An output signal is always treated logically. In practice this
        /// means that in the case of a NC input signal value of 0 is converted to 1 and a value of 1 is converted
        /// to 0. However when logical mode is used be sure to consider the physical value too since this may be
        /// different from the logical value.
        /// </param>
        /// <param name="log">If set to <c>true</c> the method will add an entry to the controllers event log.</param>
        public void Pulse(bool inputAsPhysical, bool log)
        {
            using (Adapters.IOSignal adapter = GetAdapter())
            {
                // A duration of 0 is passed to the adapter for the default pulse.
                adapter.Pulse(0, inputAsPhysical, log);
            }
        }

        /// <summary>
        /// Pulses an IO signal and sets the signal
        /// back after the specified number of milliseconds.
        /// </summary>
        /// <param name="duration">Time in milliseconds before the signal is set back.</param>
        /// <param name="inputAsPhysical">This argument is only relevant for input IO signals and if the IO signal is a digital
        /// signal. If set to <c>true</c>, then an input signal will be treated as physical. If set to <c>false</c>, then
        /// an input signal will be treated logically. An output signal is always treated logically. In practice this
        /// means that in the case of a NC input signal value of 0 is converted to 1 and a value of 1 is converted
        /// to 0. However when logical mode is used be sure to consider the physical value too since this may be
        /// different from the logical value.
        /// </param>
        /// <param name="log">If set to <c>true</c> the method will add an entry to the controllers event log.</param>
        public void Pulse(int duration, bool inputAsPhysical, bool log)
        {
            using (Adapters.IOSignal adapter = GetAdapter())
            {
                adapter.Pulse(duration, inputAsPhysical, log);
            }
        }

        /// <summary>
        /// Sets the value of the IO signal object.
        /// </summary>
        /// <param name="value">The value of the IO signal</param>
        /// <param name="isDigital">If true the signal will be set as digital if false it will be set as analogue.</param>
        /// <param name="inputAsPhysical">This argument is only relevant for input IO signals and if the IO signal is a digital
        /// signal. If set to <c>true</c>, then an input signal will be treated as physical. If set to <c>false</c>, then
        /// an input signal will be treated logically. An output signal is always treated logically. In practice this
        /// means that in the case of a NC input signal value of 0 is converted to 1 and a value of 1 is converted
        /// to 0. However when logical mode is used be sure to consider the physical value too since this may be
        /// different from the logical value.
        /// </param>
        /// <param name="log">If set to <c>true</c> the method will add an entry to the controllers event log.</param>
        public void SetValue(float value, bool isDigital, bool inputAsPhysical, bool log)
        {
            using (Adapters.IOSignal adapter = GetAdapter())
            {
                adapter.SetValue(value, isDigital, inputAsPhysical, log);
            }
        }

        /// <summary>
        /// Sets the value of the IO signal object.
        /// </summary>
        /// <param name="value">The value of the IO signal</param>
        /// <param name="inputAsPhysical">This argument is only relevant for input IO signals and if the IO signal is a digital
        /// signal. If set to <c>true</c>, then an input signal will be treated as physical. If set to <c>false</c>, then
        /// an input signal will be treated logically. An output signal is always treated logically. In practice this
        /// means that in the case of a NC input signal value of 0 is converted to 1 and a value of 1 is converted
        /// to 0. However when logical mode is used be sure to consider the physical value too since this may be
        /// different from the logical value.
        /// </param>
        /// <param name="log">If set to <c>true</c> the method will add an entry to the controllers event log.</param>
        public void SetDigitalValue(uint value, bool inputAsPhysical, bool log)
        {
            using (Adapters.IOSignal adapter = GetAdapter())
            {
                adapter.SetDigitalValue(value, inputAsPhysical, log);
            }
        }
        #endregion

        #region private methods

        private Adapters.IOSignal GetAdapter()
        {
            return this._signalPool.GetObject(this._url);
        }

        #endregion

        #region Interaction

        public uint Subscribe(Adapters.EventId eventID, object sender, EventHandler<Adapters.IOSignalStateInfo> handler, EventPriority eventPriority)
        {
            using (Adapters.IOSignal adapter = GetAdapter())
            {
                // High priority is sent as true, and every other priority as false. The returned
                // cookie is what Unsubscribe expects.
                return adapter.Subscribe(eventID, sender, handler, eventPriority == EventPriority.High);
            }
        }

        public void Unsubscribe(uint cookie)
        {
            using (Adapters.IOSignal adapter = GetAdapter())
            {
                adapter.Unsubscribe(cookie);
            }
        }

        #endregion
    }
}
