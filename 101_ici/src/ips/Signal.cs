using System;
using System.Collections.Generic;
using ici.abbr;
using System.Linq;

namespace ici.ips
{
    public class Signal : DeviceValue
    {
        /// <summary>
        /// Maps a key made from server id and handle to a subscribed signal, so broadcast data can
        /// be routed; guarded by locking the map itself.
        /// </summary>
        private static Dictionary<long, Signal> _signal_map = new Dictionary<long, Signal>();

        private bool _subscribe_activated = false;
        private long _key = 0;

        internal Signal(Device owner, string name, IpsUnit unit, uint index) : base(owner, name, unit, index) {}

        public Filter Filter { get { return Filter.FindOrCreate(this); } }

        // Apply the specified triggered value to the sample.
        public void TrigSet(object value, DateTime trig)
        {
            Owner.WriteSignal(Index, value, trig);
        }

        public override event ChangedEventHandler<SignalBase> ValueChanged
        {
            // Subscription state is refreshed after every add or remove, so the owner can start or
            // stop streaming when the handler count changes.
            add { base.ValueChanged += value; Owner.UpdateSubscribeSignal(this); }
            remove { base.ValueChanged -= value; Owner.UpdateSubscribeSignal(this); }
        }

        public event ChangedBulkEventHandler<Signal> ValueBulkChanged
        {
            add { _valueBulkChanged += value; Owner.UpdateSubscribeSignal(this); }
            remove { _valueBulkChanged -= value; Owner.UpdateSubscribeSignal(this); }
        }
        private event ChangedBulkEventHandler<Signal> _valueBulkChanged;

        internal void InternalBulkUpdate(IList<SignalChange> changes)
        {
            if (changes.Count > 0) {
                // The last change in the batch becomes the current value; bulk handlers still
                // receive the whole list. An empty list only notifies.
                SignalChange g = changes[changes.Count - 1];
                InternalUpdate(g.Value, g.Timestamp);
            }
            if (_valueBulkChanged != null) _valueBulkChanged(this, changes);
        }

        internal override bool IsSubscribed
        {
            get
            {
                return base.IsSubscribed ||
                  _valueBulkChanged != null && _valueBulkChanged.GetInvocationList().Count() > 0;
            }
        }


        //Used by Broadcast Subscribe
        internal bool SubscribeActivated
        {
            get { return _subscribe_activated; }
            set
            {
                _subscribe_activated = value;
                // Parameters, which have bit 128 set, are never entered in the handle map.
                if ((Index & 128u) == 0)
                {
                    UpdateHandleCache();
                }
            }
        }

        private void UpdateHandleCache()
        {
            try {
                lock (_signal_map)
                {
                    // Any earlier entry is removed first so a changed handle or server never
                    // leaves a stale key.
                    if (_key != 0)
                    {
                        _signal_map.Remove(_key);
                        _key = 0;
                    }
                    if (SubscribeActivated)
                    {
                        byte server = Owner.ipsHostNode.RootId;
                        ushort handle = Owner._handle;
                    
                        // Server ids 0 and 255 are never mapped, and neither is a zero handle.
                        switch (server){
                            case 0:
                                break;
                            case 255:
                                break;
                            default:
                                if(handle!=0){
                                    // Add the node id to the most significant byte so in just UDP mode it is still possible to add signals to higher objects
                                    _key = ((server << 16) | (handle + (ushort)Index));
                                }
                                break;
                        }
                        if (_key != 0)
                        {
                            // Add throws if another signal already has this key; the exception is
                            // logged, and this signal stays unmapped while _key still holds the
                            // value.
                            _signal_map.Add(_key, this);
                        }   
                    }
                }
            } catch (Exception ex) {
                DRAVEVIO.Robotics.Paint.Logging.Log.Exception(ex);
            }
        }

        internal static Signal FindSignal(byte server, ushort handle)
        {
            // So now we can also use the node.RootId in the key
            long key = ((server << 16) | handle);
            lock (_signal_map)
            {
                return _signal_map.ContainsKey(key) ? _signal_map[key] : null;
            }
        }


        /// <summary>
        /// Subscribe recovery utility
        /// Called when subscriptions is first made so here there is no need to
        /// recall the value of the signal once data is streaming onto the subscribed
        /// object.
        /// </summary>
        internal void UpdateCurrentValue()
        {
            // Make this direct call to grab the value since all signals use the full sampling
            double val = Owner.ReadSignal(Index);
            // Unlike Parameter.ForceReadValue, the raw value is converted to the unit's type
            // first; an invalid conversion gives null.
            InternalUpdate(m_unit.Convert(val));
        }
    }
}
