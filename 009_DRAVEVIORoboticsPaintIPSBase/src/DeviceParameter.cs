/*
 * Represents one parameter of a Device and caches its value with an expiry time. Without
 * ValueChanged handlers, a read refreshes the value through Owner.UpdateParams once the value has
 * expired. With handlers, the owner's polling requests it when NeedUpdate is true and pushes
 * changes through UpdateValue. Writes send "ips ic 5" and update the cache only on success.
 */
using DRAVEVIO.Robotics.Paint.IPS.CommandClient;
using System;
namespace DRAVEVIO.Robotics.Paint.IPS.Base
{
    internal class DeviceParameter : Parameter
    {
        private readonly int m_Index;
        private readonly Device m_Owner;
        private event ChangedEventHandler<Parameter> m_ValueChanged;
        /// <summary>
        /// Starts at the current time, so the first read is already expired and queries the device.
        /// </summary>
        private DateTime mNextUpdateTime = DateTime.Now;
        private object m_Value;
        public DeviceParameter(Device owner, string name, int unit, object dflt, object minimum, object maximum, int index)
            : base(name, unit, dflt, minimum, maximum)
        {
            m_Owner = owner;
            m_Index = index;
        }
        internal int Index
        {
            get
            {
                return m_Index;
            }
        }
        public Device Owner
        {
            get
            {
                return m_Owner;
            }
        }
        public override event ChangedEventHandler<Parameter> ValueChanged
        {
            add
            {
                // The first handler subscribes this parameter to the owner's polling, and each new
                // handler is called once right away.
                if (this.m_ValueChanged == null)
                {
                    Owner.SubscribeParameter(this);
                }
                m_ValueChanged += value;
                value(this);
            }
            remove
            {
                m_ValueChanged -= value;
                // When the last handler is removed, the parameter leaves the owner's polling.
                if (this.m_ValueChanged == null)
                {
                    Owner.UnsubscribeParameter(this);
                }
            }
        }
        public override object Value
        {
            get
            {
                // While handlers exist, polling keeps m_Value current, so reads do not send a
                // command.
                if (m_ValueChanged == null)
                {
                    if (Expired)
                    {
                        Owner.UpdateParams(this);
                    }
                }
                return m_Value;
            }
            set
            {
                if (!Settable)
                {
                    throw new Exception("Parameter is not Settable");
                }
                // This compares object references, so only the same object, or both null, skips
                // the command; equal but separately boxed values are sent again.
                if (value == m_Value)
                {
                    return;
                }
                // A failed send throws and leaves the cached value unchanged.
                if (Owner.IPS.UserCommandClient.SendCommand("ips ic 5 " + Owner.Name + " " + Name + " " + UnitTranslater.ToCodedString(value)) != UserCommandClient.CmdResult.Success)
                {
                    throw new Exception("Parameter could not be set");
                }
                m_Value = value;
            }
        }
        private bool Expired
        {
            get
            {
                return DateTime.Now >= mNextUpdateTime;
            }
        }
        internal bool NeedUpdate
        {
            get
            {
                return m_ValueChanged != null && Expired;
            }
        }
        internal override void UpdateValue(object value)
        {
            // For example, a fresh value of 3 over a cached 3 counts as unchanged and only moves
            // the expiry; a null reply expires after 5000 ms instead of 500 ms, which slows
            // retries when the device does not answer.
            bool unchanged = value == null ? m_Value == null : value.Equals(m_Value);
            mNextUpdateTime = DateTime.Now.AddMilliseconds(value == null ? 5000 : 500);
            if (!unchanged)
            {
                m_Value = value;
                if (this.m_ValueChanged != null)
                {
                    m_ValueChanged(this);
                }
            }
        }
    }
}
