using System;
using System.Collections.Generic;

namespace ici.ips
{
    /// <summary>
    /// The filter value of a signal. The node reports it as a parameter change flagged with
    /// IpsObjectIndex.FilterBase plus the signal index; one Filter is kept per signal.
    /// </summary>
    public class Filter : SignalBase
    {
        private static List<Filter> _filters = new List<Filter>();

        public readonly Signal Signal;
        private object _value;

        private Filter(Signal signal)
            : base(signal.Name, IpsUnit.Unit.Double)
        {
            Signal = signal;
        }

        public static Filter FindOrCreate(Signal signal)
        {
            lock (_filters)
            {
                foreach (Filter filter in _filters)
                    if (filter.Signal == signal)
                        return filter;
                Filter newFilter = new Filter(signal);
                _filters.Add(newFilter);
                return newFilter;
            }
        }

        /// <summary>
        /// Drops the filters of the devices on node and below it.
        /// </summary>
        internal static void RemoveFilters(IciNode node)
        {
            lock (_filters)
            {
                _filters.RemoveAll(f => f.Signal.Owner.ipsHostNode.BelongsTo(node));
            }
        }

        internal static void InternalUpdate(IciNode node, string devname, int index, float value, DateTime ts)
        {
            List<Filter> hits = new List<Filter>();
            lock (_filters)
            {
                foreach (Filter filter in _filters)
                {
                    Device owner = filter.Signal.Owner;
                    if (owner.ipsHostNode == node && string.Compare(owner.ipsHostName, devname, true) == 0 && filter.Signal.Index == index)
                        hits.Add(filter);
                }
            }
            // Listeners run outside the lock.
            foreach (Filter filter in hits)
                filter.InternalUpdate((double)value, ts);
        }

        public override bool Settable
        {
            get { return false; }
        }

        protected override void InternalUpdate(object value)
        {
            _value = value;
        }

        public override object Value
        {
            get { return _value; }
            set { throw new IciException(GetType().Name + " is not Settable"); }
        }
    }
}
