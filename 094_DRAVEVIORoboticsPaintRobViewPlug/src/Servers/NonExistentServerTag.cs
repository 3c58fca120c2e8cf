/*
 * Stands in for a server tag that does not exist. It keeps only a name and reports NonExistent
 * quality. Value, Unit, TimeStamp, Age, Type and all the comparison, formatting and set methods
 * throw NotSupportedException. Callers should check Quality before touching those members.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers
{
    public class NonExistentServerTag : IDataServerTag, IDisposable
    {
        // Events
        public event DataChangeCallback OnDataChanged;
        public event DataChangeBulkCallback OnDataBulkChanged;

        // Fields
        private string _name;

        // Constructors
        public NonExistentServerTag(string name)
        {
            // The name is stored as given, null included, and is the only data this tag holds.
            this._name = name;
        }

        // Properties
        public string Name
        {
            get { return _name; }
        }
        public object Value
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
        public string Unit
        {
            get { throw new NotSupportedException(); }
        }
        public TagQuality Quality
        {
            // This is a constant, so callers can test it instead of catching exceptions from the
            // other members.
            get { return TagQuality.NonExistent; }
        }
        public Nullable<DateTime> TimeStamp
        {
            get { throw new NotSupportedException(); }
        }
        public Nullable<TimeSpan> Age
        {
            get { throw new NotSupportedException(); }
        }
        public TagType Type
        {
            get { throw new NotSupportedException(); }
        }

        // Methods
        public void SetValueNoChangeLogEntry(object value)
        {
            throw new NotSupportedException();
        }
        public bool CompareValue(object value)
        {
            throw new NotSupportedException();
        }
        public int CompareTo(object value)
        {
            throw new NotSupportedException();
        }
        public int CompareTo(object oldValue, object newValue)
        {
            throw new NotSupportedException();
        }
        public string ValueToString()
        {
            throw new NotSupportedException();
        }
        public string ValueToString(string format)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// No resources are held, so disposing does nothing and may be repeated.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
