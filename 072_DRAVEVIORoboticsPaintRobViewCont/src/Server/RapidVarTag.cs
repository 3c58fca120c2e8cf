/*
 * Wraps a RAPID data item as a tag, exposing its name, value and array flag. It relays the item's
 * value-change notifications through ValueChanged. The subscription to the item is made when the
 * first handler is added and released when the last is removed, so the item is watched only while
 * someone listens.
 */
using System;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server
{
    internal class RapidVarTag : SignalTags
    {

        event EventHandler<DataValueChangedEventArgs> _valueChanged;
        internal event EventHandler<DataValueChangedEventArgs> ValueChanged
        {
            add
            {
                // The underlying subscription is made only when going from zero handlers to one,
                // so RapidData must already be set at that point.
                if (!IsSubscribed())
                {
                    RapidData.ValueChanged += RapidData_ValueChanged;
                }
                _valueChanged += value;
            }
            remove
            {
                _valueChanged -= value;
                if (!IsSubscribed())
                {
                    // On removal, a null RapidData is tolerated and the unsubscribe is simply
                    // skipped.
                    if (RapidData != null)
                    {
                        RapidData.ValueChanged -= RapidData_ValueChanged;
                    }                    
                }
            }
        }

        void RapidData_ValueChanged(object sender, DataValueChangedEventArgs e)
        {
            if (_valueChanged != null)
            {
                _valueChanged(sender, e);
            }
        }

        bool IsSubscribed()
        {
            // A non-null multicast delegate always has at least one entry, so this amounts to a
            // null check.
            return (_valueChanged != null && _valueChanged.GetInvocationList().Count() > 0);
        }

        public RapidData RapidData { get; internal set; }

        /// <summary>
        /// Reads and writes go straight to the RAPID data item; nothing is cached here.
        /// </summary>
        public IRapidData Value
        {
            get
            {
                    return RapidData.Value;
            }
            internal set
            {
                RapidData.Value = value;
            }
        }

 
        public bool IsArray
        {
            get
            {
                return RapidData.IsArray;
            }
        }

        public string Name
        {
            get
            {
                return RapidData.Name;
            }
        }

    }
}
