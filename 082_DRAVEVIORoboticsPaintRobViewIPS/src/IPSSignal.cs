using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    /// <summary>
    /// Base of the signals and parameters an IPS exposes (ICI or object model). The first handler
    /// of an event subscribes the wrapped signal, the last one unsubscribes it.
    /// </summary>
    public abstract class IPSSignal : ISignal
    {
        protected readonly IPS _ips;
        protected object _value;
        private readonly string _name;
        private SignalChangedDelegate _valueChanged;
        private SignalBulkChangedDelegate _valueBulkChanged;
        private readonly object _eventLock = new object();

        protected IPSSignal(IPS ips, Device owner, string name)
        {
            _ips = ips;
            Owner = owner;
            _name = name;
        }

        /// <summary>
        /// The device the signal belongs to; null for parameters.
        /// </summary>
        public Device Owner { get; private set; }

        public string Name
        {
            get { return _name; }
        }

        public virtual string Unit
        {
            get { return null; }
        }

        public virtual Type UnitType
        {
            get { return null; }
        }

        public virtual DateTime? Timestamp
        {
            get { return null; }
        }

        public virtual TimeSpan? Age
        {
            get { return null; }
        }

        public virtual object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public event SignalChangedDelegate ValueChanged
        {
            add
            {
                lock (_eventLock)
                {
                    bool first = _valueChanged == null;
                    _valueChanged += value;
                    if (first)
                        Subscribe();
                }
            }
            remove
            {
                lock (_eventLock)
                {
                    _valueChanged -= value;
                    if (_valueChanged == null)
                        UnSubscribe();
                }
            }
        }

        public event SignalBulkChangedDelegate ValueBulkChanged
        {
            add
            {
                lock (_eventLock)
                {
                    bool first = _valueBulkChanged == null;
                    _valueBulkChanged += value;
                    if (first)
                        SubscribeBulk();
                }
            }
            remove
            {
                lock (_eventLock)
                {
                    _valueBulkChanged -= value;
                    if (_valueBulkChanged == null)
                        UnSubscribeBulk();
                }
            }
        }

        protected virtual void Subscribe()
        {
        }

        protected virtual void UnSubscribe()
        {
        }

        protected virtual void SubscribeBulk()
        {
        }

        protected virtual void UnSubscribeBulk()
        {
        }

        protected void FireValueChanged()
        {
            SignalChangedDelegate handler = _valueChanged;
            if (handler != null)
                handler(this);
        }

        protected void FireValueBulkChanged(IList<DataChange> changes)
        {
            SignalBulkChangedDelegate handler = _valueBulkChanged;
            if (handler != null)
                handler(this, changes);
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
