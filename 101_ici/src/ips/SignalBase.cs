/*
 * Defines the value model behind device signals. SignalBase holds a name, a unit, a timestamp and
 * a change event. DeviceValue adds the owning device, an index and a cached value that is reread
 * from the device when it is stale and nothing is subscribed. ElogSignal turns error-log messages
 * for a device into an alarm value that lasts for five seconds. Updates go through InternalUpdate,
 * which stamps the time, stores the value and raises ValueChanged, and a new subscriber is called
 * back at once.
 */
using System;
using System.Text;
using System.Threading;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Logging;

namespace ici.ips
{
    public abstract class SignalBase
    {
        public readonly string Name;

        protected readonly IpsUnit m_unit;

        public abstract object Value { get; set; }

        internal SignalBase(string name, IpsUnit unit)
        {
            this.Name = name;
            this.m_unit = unit;
        }

        private ChangedEventHandler<SignalBase> m_value_changed;

        /// <summary>
        /// Adding a handler calls it once right away with this signal, so subscribers start from
        /// the current value; removing a handler calls nothing.
        /// </summary>
        public virtual event ChangedEventHandler<SignalBase> ValueChanged
        {
            add
            {
                m_value_changed += value;
                value(this);
            }
            remove
            {
                m_value_changed -= value;
            }
        }

        /// <summary>
        /// True while at least one change handler is attached; DeviceValue.Value skips device reads
        /// in that case.
        /// </summary>
        internal virtual bool IsSubscribed
        {
            get { return m_value_changed != null && m_value_changed.GetInvocationList().Count() > 0; }
        }

        /// <summary>
        /// Converts the raw double through the unit, then stores it and raises ValueChanged.
        /// </summary>
        internal void InternalUpdate(double value, DateTime ts)
        {
            InternalUpdate(m_unit.Convert(value), ts);
        }

        /// <summary>
        /// Same as InternalUpdate, but ValueChanged is not raised.
        /// </summary>
        internal void InternalUpdateNoEvent(double value, DateTime ts)
        {
            m_timestamp = ts;
            InternalUpdate(m_unit.Convert(value));
        }

        /// <summary>
        /// The timestamp is set first, then the value, then the event, so handlers see both the new
        /// value and its time.
        /// </summary>
        protected void InternalUpdate(object value, DateTime ts)
        {
            m_timestamp = ts;
            InternalUpdate(value);
            FireValueChanged();
        }

        protected abstract void InternalUpdate(object value);

        internal void FireValueChanged()
        {
            if (m_value_changed != null)
                m_value_changed(this);
        }

        public override string ToString()
        {
            return Name;
        }

        #region IconmNode.Signal Interfaces
        public string Unit
        {
            get { return m_unit == null ? null : m_unit.Text; }
        }

        public Type UnitType
        {
            // Floating types map to Single, integer types to Int64 and Boolean to Boolean; any
            // other code gives Single, and a null unit gives null.
            get
            {
                Type result = null;
                if (m_unit != null)
                {
                    switch (m_unit.UnitTypeCode)
                    {
                        case TypeCode.Boolean:
                            result = typeof(Boolean);
                            break;
                        case TypeCode.Single:
                        case TypeCode.Double:
                        case TypeCode.Decimal:
                            result = typeof(Single);
                            break;
                        case TypeCode.SByte:
                        case TypeCode.Byte:
                        case TypeCode.Int16:
                        case TypeCode.UInt16:
                        case TypeCode.Int32:
                        case TypeCode.UInt32:
                        case TypeCode.Int64:
                        case TypeCode.UInt64:
                            result = typeof(Int64);
                            break;
                        default:
                            result = typeof(Single);
                            break;
                    }
                }
                return result;
            }
        }

        public virtual Boolean Settable
        {
            get { return true; }
        }

        /// <summary>
        /// Starts at construction time, so Age counts from creation until the first update.
        /// </summary>
        private DateTime m_timestamp = DateTime.Now;
        public DateTime TimeStamp
        {
            get { return m_timestamp; }
        }
        #endregion

        public TimeSpan Age
        {
            get { return DateTime.Now - TimeStamp; }
        }
    }

    public class DeviceValue : SignalBase
    {
        public readonly Device Owner;

        /// <summary>
        /// Has bit 0x80 set, so DeviceValue.Value never reads a value with this index from the
        /// device.
        /// </summary>
        internal const uint NoIndex = 0xFFFFFFFFu;
        internal readonly uint Index;

        protected DeviceValue(Device owner, string name, IpsUnit unit, uint index)
            : base(name, unit)
        {
            this.Owner = owner;
            this.Index = index;
        }

        private object m_value;
        protected override void InternalUpdate(object value)
        {
            m_value = value;
        }
        public override object Value
        {
            get
            {
                // Reads from the device only when nothing is subscribed and bit 0x80 of Index is
                // clear. For example, a last update 1.5 s ago gives an Age of 1500 ms, which is
                // over 1000, so ReadSignal runs and the update restamps the value; after 0.4 s the
                // cached value is returned.
                if (!IsSubscribed && ((Index & 0x80u) == 0))
                {
                    if (Age.TotalMilliseconds > 1.00 * 1000) // cache of value
                    {
                        double value = Owner.ReadSignal(Index);
                        InternalUpdate(value, DateTime.Now);
                    }
                }
                return m_value;
            }
            set
            {
                if (!this.Settable) throw new IciException(this.GetType().Name + " is not Settable");
                // Writes with a null time; m_value stays as it was until a later update or read.
                Owner.WriteSignal(Index, value, null);
            }
        }
    }

    internal class DummySignal : Signal
    {
        public DummySignal(Device owner, string name, IpsUnit unit, uint index)
            : base(owner, name, unit, index)
        {
        }
    }


    public class ElogSignal : Signal
    {
        private enum elog_codes
        {
            /// <summary>
            /// Codes count up from 3200 in declaration order, so LockViolation is 3201 and
            /// SetPointError is 3226.
            /// </summary>
            TrigError = 3200,
            LockViolation,
            Disabled,
            Disconnected,
            ChildProblem,
            AlarmProblem,
            LockFailed,
            LimitAlarmHi,
            LimitAlarmLo,
            DeviationAlarmHi,
            DeviationAlarmLo,
            CompensationHi,
            CompensationLo,
            PotLifeTimeOut,
            SetPointHi,
            SetPointLo,
            TrigSeqErr,
            TrigUnxErr,
            TrigTmOutUp,
            TrigTmOutDown,
            NoFeedBack,
            RegLimitHi,
            RegLimitLo,
            InterlockViolation,
            AlarmAckRequired,
            ServoFault,
            SetPointError
        };

        private const Log.Severity no_severity = 0;

        private Log.Severity m_severity;
        private Signal m_signal;
        private System.Threading.Timer m_elog_timer;

        /// <summary>
        /// Uses NoIndex, so reads never go to the device, and starts in the cleared state with a
        /// null value.
        /// </summary>
        internal ElogSignal(Device owner)
            : base(owner, "Elog", (IpsUnit)Type.GetTypeCode(typeof(Int32)), NoIndex)
        {
            subscribe_once();
            clearElog(null);
        }

        public int Code
        {
            get
            {
                // base.Value goes to DeviceValue.Value rather than the string override; a cleared
                // alarm holds null, which reads as 0.
                object x = base.Value;

                if (x == null)
                    return 0;
                else
                    return (int)x;
            }
        }

        public Signal Signal
        {
            get { return m_signal; }
        }

        public Log.Severity Severity
        {
            get { return m_severity; }
        }

        public override bool Settable
        {
            get { return false; }
        }

        /// <summary>
        /// Only the getter is overridden. Setting uses DeviceValue's setter, which throws because
        /// Settable is false.
        /// </summary>
        public override object Value
        {
            get { return elog_lookup(); }
        }

        /// <summary>
        /// Empty when Code is 0; otherwise it has the form "Pressure Error : LimitAlarmHi", without
        /// the signal name when none is attached. The lock makes code, severity and signal come
        /// from the same message.
        /// </summary>
        private string elog_lookup()
        {
            string result = string.Empty;
            lock (this)
            {
                if (Code != 0)
                {
                    if (m_signal != null)
                        result += m_signal.Name + " ";

                    result += Severity.ToString() + " : ";

                    result += ElogText(Code);
                }
            }
            return result;
        }
        /// <summary>
        /// An undefined value cast to the enum prints as the number, which is how unknown codes are
        /// detected: 3207 gives "LimitAlarmHi" and 42 gives "unknown code (42)".
        /// </summary>
        public static string ElogText(int code)
        {
            elog_codes elogCode = (elog_codes) code;
            string result = elogCode.ToString();

            if (result == code.ToString())
                result = "unknown code (" + code.ToString() + ")";

            return result;
        }

        /// <summary>
        /// Timer callback and initial reset. Nulling the timer makes the next message create a
        /// fresh one.
        /// </summary>
        private void clearElog(object state)
        {
            lock (this)
            {
                m_elog_timer = null;
                m_severity = no_severity;
                m_signal = null;
                InternalUpdate(null, DateTime.Now);
            }
        }

        private void updateElog(ElogMessage msg, Signal signal)
        {
            System.Threading.Timer timer;
            lock (this)
            {
                if (m_elog_timer == null)
                    m_elog_timer = new System.Threading.Timer(clearElog, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                timer = m_elog_timer;
            }

            // The timer is stopped while the new message is stored, then armed as a 5 s one-shot.
            // Each message restarts the window, so messages at 0 s and 3 s keep the alarm until
            // about 8 s.
            timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            lock (this)
            {
                m_severity = msg.Severity;
                m_signal = signal;
                InternalUpdate((double)msg.Code, msg.TimeStamp);
            }
            timer.Change(5 * 1000, System.Threading.Timeout.Infinite);
        }

        private static bool _started = false;
        /// <summary>
        /// Registers the static handler on the client node the first time any ElogSignal is built.
        /// </summary>
        private static void subscribe_once()
        {
            if (!_started)
            {
                IciClientNode.Instance.OnElogMessage += ElogMessageHandler;
                _started = true;
            }
        }
        private static void ElogMessageHandler(IciNode node, ElogMessage msg)
        {
            // Handles only device messages with exactly one string argument. It is split on '/':
            // "Dev" selects device Dev's Value signal, "Dev/Sig" selects its signal Sig, and three
            // or more parts also fall back to Value. Unknown devices are ignored.
            if (msg.Unit == ElogUnitType.Device && msg.Arguments.Length == 1 && msg.Arguments[0] is string)
            {
                string[] locus = ((string)msg.Arguments[0]).Split('/');
                Device device = IciClientNode.Instance.FindDevice(node, locus[0]);
                if (device != null)
                {
                    Signal signal = null;
                    if (locus.Length == 2)
                    {
                        signal = device.FindSignal(locus[1]);
                    }
                    else
                    {
                        signal = device.Value;
                    }
                    device.Alarm.updateElog(msg, signal);
                }
            }
        }
    }

    /// <summary>
    /// One timestamped raw sample; Signal.InternalBulkUpdate applies the last one in a list as the
    /// current value.
    /// </summary>
    public struct SignalChange
    {
        public readonly DateTime Timestamp;
        public readonly double Value;

        public SignalChange(DateTime timestamp, double value)
        {
            Timestamp = timestamp;
            Value = value;
        }
    }
}
