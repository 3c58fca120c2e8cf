/*
 * Wraps a controller I/O signal as a tag, exposing its name, value and quality and mapping its
 * signal type to a tag type. It also relays the signal's change notifications. The Changed event
 * subscribes to the underlying signal when the first handler is added and unsubscribes when the
 * last one is removed, so the signal is watched only while someone is listening.
 */
using System;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server
{
    internal class IoSignalTag : SignalTags
    {

        /// <summary>
        /// Holds the outside handlers; the underlying signal only ever sees the single
        /// IOSignal_Changed handler.
        /// </summary>
        event EventHandler<SignalChangedEventArgs> _changed;
        internal event EventHandler<SignalChangedEventArgs> Changed 
        { 
            add
            {
                // Checked before adding, so the underlying subscription is made only on the
                // transition from zero handlers to one.
                if (!IsSubscribed())
                {
                    IOSignal.Changed += IOSignal_Changed;
                }
                _changed += value;
            }
            remove
            {
                _changed -= value;
                // Checked after removing, so the underlying subscription is dropped only when no
                // handlers remain.
                if (!IsSubscribed())
                {
                    IOSignal.Changed -= IOSignal_Changed;
                }
            }
        }

        void IOSignal_Changed(object sender, SignalChangedEventArgs e)
        {
            if (_changed != null)
            {
                // The original sender and arguments are passed through unchanged.
                _changed(sender, e);
            }
        }

        bool IsSubscribed()
        {
            // A non-null multicast delegate always has at least one entry, so this amounts to a
            // null check.
            return (_changed != null && _changed.GetInvocationList().Count() > 0);
        }

        internal string Name
        {
            get
            {
                return IOSignal.Name;
            }
        }

        public float Value 
        { 
            get
            {
                return IOSignal.Value;
            }
            internal set
            {
                IOSignal.Value = value;
            }
        }

        public SignalQuality Quality 
        { 
            get
            {
                return IOSignal.State.Quality;
            }
        }

        /// <summary>
        /// Must be set before the members above are used or a handler is added, since they all
        /// dereference it.
        /// </summary>
        public Signal IOSignal { get; internal set; }

        internal TagType GetSignalType()
        {
            // Analog signals map to Double and digital ones to Boolean; any other type, for
            // example a group signal, gives Unknown.
            switch (IOSignal.Type)
            {
                case SignalType.AnalogInput:
                case SignalType.AnalogOutput:
                    return TagType.Double;
                case SignalType.DigitalInput:
                case SignalType.DigitalOutput:
                    return TagType.Boolean;
            }
            return TagType.Unknown;
                
        }
    }
}
