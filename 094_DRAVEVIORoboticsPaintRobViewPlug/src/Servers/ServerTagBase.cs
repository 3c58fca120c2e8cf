using System;
using System.Collections.Generic;
using System.Globalization;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers
{
    /// <summary>
    /// Base of the tags that the data servers hand out. A subclass gives Value, Unit and Quality
    /// and calls FireDataChanged / FireDataBulkChanged when its source changes.
    /// </summary>
    public abstract class ServerTagBase : IDataServerTag
    {
        /// <summary>The last value seen; subclasses cache their value here.</summary>
        protected object _value;

        private readonly string _name;
        private readonly IDataServer _server;
        private DateTime? _timeStamp;
        private DataChangeBulkCallback _onDataBulkChanged;

        protected ServerTagBase(string name)
            : this(name, null)
        {
        }

        protected ServerTagBase(string name, IDataServer server)
        {
            _name = name;
            _server = server;
        }

        public virtual event DataChangeCallback OnDataChanged;

        /// <summary>
        /// The first handler subscribes the subclass to bulk changes, the last one removed
        /// unsubscribes it.
        /// </summary>
        public virtual event DataChangeBulkCallback OnDataBulkChanged
        {
            add
            {
                bool first = _onDataBulkChanged == null;
                _onDataBulkChanged += value;
                if (first && _onDataBulkChanged != null)
                    SubscribeBulk();
            }
            remove
            {
                bool had = _onDataBulkChanged != null;
                _onDataBulkChanged -= value;
                if (had && _onDataBulkChanged == null)
                    UnSubscribeBulk();
            }
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>The name of the source behind this tag; the tag name unless a subclass maps it.</summary>
        public virtual string ConnectionName
        {
            get { return _name; }
        }

        public abstract object Value { get; set; }

        public abstract string Unit { get; }

        public abstract TagQuality Quality { get; }

        public virtual DateTime? TimeStamp
        {
            get { return _timeStamp; }
        }

        public virtual TimeSpan? Age
        {
            get
            {
                DateTime? ts = TimeStamp;
                if (ts == null)
                    return null;
                return DateTime.Now - ts.Value;
            }
        }

        public virtual TagType Type
        {
            get { return TagType.Unknown; }
        }

        public abstract void SetValueNoChangeLogEntry(object value);

        public virtual void SubscribeBulk()
        {
        }

        public virtual void UnSubscribeBulk()
        {
        }

        public bool CompareValue(object value)
        {
            return CompareTo(value) == 0;
        }

        /// <summary>
        /// Compares the tag's value with <paramref name="value"/>: as numbers when both are
        /// numbers (booleans count as 0 and 1), else as text.
        /// </summary>
        public int CompareTo(object value)
        {
            object own = Value;
            if (own == null || value == null)
                return (own == null ? 0 : 1) - (value == null ? 0 : 1);

            double a, b;
            if (TryNumber(own, out a) && TryNumber(value, out b))
                return a.CompareTo(b);

            return string.Compare(Convert.ToString(own, CultureInfo.InvariantCulture),
                Convert.ToString(value, CultureInfo.InvariantCulture), StringComparison.Ordinal);
        }

        private static bool TryNumber(object o, out double d)
        {
            if (o is bool)
            {
                d = (bool)o ? 1 : 0;
                return true;
            }
            if (o is string)
            {
                bool b;
                if (bool.TryParse((string)o, out b))
                {
                    d = b ? 1 : 0;
                    return true;
                }
                return double.TryParse((string)o, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
            }
            if (o is IConvertible && !(o is char) && !(o is DateTime))
            {
                try
                {
                    d = Convert.ToDouble(o, CultureInfo.InvariantCulture);
                    return true;
                }
                catch (Exception)
                {
                }
            }
            d = 0;
            return false;
        }

        public string ValueToString()
        {
            return ToString();
        }

        public string ValueToString(string format)
        {
            object v = Value;
            IFormattable f = v as IFormattable;
            if (f != null)
                return f.ToString(format, CultureInfo.CurrentCulture);
            return v == null ? null : v.ToString();
        }

        public override string ToString()
        {
            object v = Value;
            return v == null ? null : v.ToString();
        }

        public void FireDataChanged()
        {
            _timeStamp = DateTime.Now;
            DataChangeCallback handler = OnDataChanged;
            if (handler != null)
                handler(this);
        }

        protected void FireDataBulkChanged(IList<DataChange> changes)
        {
            if (changes != null && changes.Count > 0)
                _timeStamp = changes[changes.Count - 1].Timestamp;
            DataChangeBulkCallback handler = _onDataBulkChanged;
            if (handler != null)
                handler(this, changes);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>
    /// Base of the tag groups that the data servers hand out. A subclass keeps its tags and calls
    /// FireOnGroupDataUpdate after each refresh.
    /// </summary>
    public abstract class DataServerGroupBase : IDataServerGroup
    {
        /// <summary>The refresh period in milliseconds.</summary>
        protected uint _updaterate = 1000;

        public event GroupUpdateCallback OnGroupUpdate;

        public abstract string Name { get; }

        public abstract bool Active { get; set; }

        public abstract uint UpdateRate { get; set; }

        public abstract IDataServerTag[] TagList { get; }

        public abstract IDataServerTag AddTag(string TagName);

        public abstract bool RemoveTag(IDataServerTag Tag);

        public abstract bool RemoveAllTags();

        protected void FireOnGroupDataUpdate()
        {
            GroupUpdateCallback handler = OnGroupUpdate;
            if (handler != null)
                handler(this);
        }

        public override string ToString()
        {
            return Name;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
