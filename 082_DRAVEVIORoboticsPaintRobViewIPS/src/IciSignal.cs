/*
 * Adapts an ici.ips.Signal to the IPSSignal base type: Unit, UnitType, Value, Timestamp and Age
 * read straight from the wrapped signal. The subscription overrides attach or detach handlers on
 * the wrapped signal's ValueChanged and ValueBulkChanged events. Each handler first refreshes the
 * base class's cached _value and then raises the matching base notification, the bulk one with the
 * changes converted to DataChange entries.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.Logging;
using ici.ips;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    /// <summary>
    /// Construct and expose an DRAVEVIO.Robotics.Paint.RobView.IPS.Signal for an ici signal.
    /// </summary>
    internal class IciSignal : IPSSignal
    {
        /// <summary>
        /// Wrapped signal, set once in the constructor; its name also becomes the base signal's
        /// name.
        /// </summary>
        private ici.ips.Signal _signal;

        public IciSignal(IPS ips, IciDevice owner, ici.ips.Signal signal)
            : base(ips, owner, signal.Name)
        {
            _signal = signal;                        
        }

        #region Properties

        public override string Unit
        {
            get
            {
                return _signal.Unit;
            }
        }

        public override Type UnitType
        {
            get
            {
                return _signal.UnitType;
            }
        }
                
        public override DateTime? Timestamp
        {
            get
            {
                if (_signal == null)
                {
                    return null;
                }
                return _signal.TimeStamp;
            }
        }

        public override TimeSpan? Age
        {
            get
            {
                if (_signal == null)
                {
                    return null;
                }
                return _signal.Age;
            }
        }

        public override object Value
        {
            get
            {
                return _signal.Value;
            }
            set
            {
                // An error from writing to the wrapped signal is logged here and not passed on to
                // the caller.
                try
                {
                    _signal.Value = value;
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }
        }

        #endregion

        #region Event Handlers

        private void UpdateValue()
        {
            // Caches the current value in the base class's _value field, or null when no signal is
            // wrapped.
            _value = _signal != null ? _signal.Value : null;
        }

        private void _signal_ValueChanged(SignalBase sender)
        {
            UpdateValue();
            FireValueChanged();
        }

        private void _signal_ValueBulkChanged(ici.ips.Signal sender, IList<SignalChange> changes)
        {
            UpdateValue();

            // Each SignalChange becomes a DataChange with the same timestamp and value, in the
            // same order, so two changes give a two-entry list.
            var changeList = changes.Select(item => new DataChange(item.Timestamp, item.Value)).ToList();
            FireValueBulkChanged(changeList);
        }


        #endregion

        #region Subscriptions

        /// <summary>
        /// Attaches the single-change handler, which refreshes the cache and calls
        /// FireValueChanged.
        /// </summary>
        protected override void Subscribe()
        {
            _signal.ValueChanged += _signal_ValueChanged;
        }

        /// <summary>
        /// Unsubscribe from the event with watch type
        /// </summary>
        protected override void UnSubscribe()
        {
            _signal.ValueChanged -= _signal_ValueChanged;
        }

        /// <summary>
        /// Subscribe to the event typewatch value bulk changed
        /// </summary>
        protected override void SubscribeBulk()
        {
            // Attaches the bulk handler, which converts the batch and passes it to
            // FireValueBulkChanged.
            _signal.ValueBulkChanged += _signal_ValueBulkChanged;
        }

        /// <summary>
        /// Un-subscribe from evenst type value bulk changed
        /// </summary>
        protected override void UnSubscribeBulk()
        {
            _signal.ValueBulkChanged -= _signal_ValueBulkChanged;
        }

        #endregion
    }
}
