/*
 * Represents one named signal in a Device and routes its reads, writes and change notifications
 * through the owner and the owner's IPS command client. A read asks the owner to refresh only when
 * nobody is subscribed and the cached value has expired. UpdateValue stores values supplied from
 * outside and sets the next expiry. The first ValueChanged handler registers the signal with its
 * owner, and removing the last one unregisters it. The filter is requested from the server once
 * and then cached.
 */
using System;

using DRAVEVIO.Robotics.Paint.IPS.CommandClient;

namespace DRAVEVIO.Robotics.Paint.IPS.Base
{
    /// <summary>
    /// Represents a signal in the IPS server
    /// </summary>
    public class Signal : SignalBase
    {
        private readonly Device m_Owner;
        private readonly int m_Index;
        private bool m_bFilterInitiated = false;
        private Filter m_Filter;

        /// <summary>
        /// Constructor used by the IPS server implementation.
        /// </summary>
        /// <param name="owner">signal group owner</param>
        /// <param name="name">name of the signal</param>
        /// <param name="unit">specified unit</param>
        /// <param name="index">index in the package</param>
        internal Signal(Device owner, string name, int unit, int index)
            : base(name, unit)
        {
            m_Owner = owner;
            m_Index = index;
        }

        /// <summary>
        /// Gets the owning signal group.
        /// </summary>
        public Device Owner
        {
            get { return this.m_Owner; }
        }
        /// <summary>
        /// Get the specified index
        /// </summary>
        internal int Index
        {
            get { return this.m_Index; }
        }

        /// <summary>
        /// Set at construction, so the first read of Value always asks the owner to refresh.
        /// </summary>
        private System.DateTime mNextUpdateTime = System.DateTime.Now;
        /// <summary>
        /// Gets the filter of the signal
        /// </summary>
        public Filter Filter
        {
            get
            {
                if (m_bFilterInitiated == false)
                {
                    String str;
                    UserCommandClient.CmdResult res = Owner.IPS.UserCommandClient.ExecuteCommand("ips ic 16 " + Owner.Name + " " + Name, out str);
                    // An Error result leaves the filter uninitiated, so the next access queries
                    // again; any other result marks it fetched, and a null reply keeps a null
                    // filter for good.
                    if (res != UserCommandClient.CmdResult.Error)
                    {
                        m_bFilterInitiated = true;
                        if (str != null)
                        {
                            m_Filter = new Filter(this, str);
                        }
                    }
                }
                return m_Filter;
            }
        }

        private event ChangedEventHandler<Signal> m_ValueChanged;

        /// <summary>
        /// eventhandler
        /// </summary>
        
        public event ChangedEventHandler<Signal> ValueChanged
        {
            add
            {
                if (m_ValueChanged == null) 
                    Owner.SubscribeSignal(this);
                m_ValueChanged += value;
                // Invokes the new handler at once, so it sees the current value without waiting
                // for a change.
                value(this);
            }
            remove
            {
                m_ValueChanged -= value;
                if (m_ValueChanged == null)
                    Owner.UnsubscribeSignal(this);
            }
        }

        private Object m_Value;

        /// <summary>
        /// Value property
        /// </summary>
        public override object Value
        {
            get
            {
                // Subscribed signals get their values through UpdateValue, so only unsubscribed
                // reads poll the owner.
                if (m_ValueChanged == null && Expired)
                    Owner.UpdateSignals(this);
                return m_Value;
            }
            set
            {
                // Sends the value in 4096-scaled coded form; the reply is not checked, and the
                // cached value is not changed here.
                Owner.IPS.UserCommandClient.ExecuteCommand("ips ic 3 " + Owner.Name + " " + Name + " " + UnitTranslater.ToCodedString(value));
            }
        }

        private bool Expired {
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

        internal void UpdateValue(Object value)
        {
            // changed is true when the new value equals the cached one, so the body runs only on a
            // difference. A null value delays the next refresh by 1000 ms, any other value by 20
            // ms.
            bool changed = value == null ? m_Value == null : value.Equals(m_Value);
            mNextUpdateTime = DateTime.Now.AddMilliseconds(value == null ? 1000 : 20);
            if (!changed)
            {
                m_Value = value;
                if (m_ValueChanged != null)
                    m_ValueChanged(this);
            }
        }
    }
}
