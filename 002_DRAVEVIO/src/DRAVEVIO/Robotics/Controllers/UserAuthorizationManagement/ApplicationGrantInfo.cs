/*
 * Describes one application grant as XML-serializable data: a key, a value type, a value with
 * optional min and max, a unit, resource and help IDs, a start and end UasVersion and an optional
 * ListValue. Setters call DemandWriteAccess so changes are refused once the object is read-only.
 * Lock spreads read-only to the nested versions and list value, so the whole grant freezes
 * together.
 */
using System.Xml.Serialization;

namespace DRAVEVIO.Robotics.Controllers.UserAuthorizationManagement
{
	/// <summary>
	/// Containcs a application grant.
	/// </summary>
    public class ApplicationGrantInfo : ReadOnlyObject
    {
        /// <summary>
        /// The parameterless constructor, which XmlSerializer needs, keeps the field initializers,
        /// so both versions start as 0.0.0 and ListValue is an empty list.
        /// </summary>
        public ApplicationGrantInfo()
        {
        }

        public ApplicationGrantInfo(string key, string valueType, UasVersion startVersion, UasVersion endVersion, ListValue listValue)
        {
            _key = key;
            _valueType = valueType;
            _startVersion = startVersion;
            _endVersion = endVersion;
            _listValue = listValue;
        }

        /// <summary>
        /// This constructor passes null for the list value, so grants built this way have no
        /// ListValue, and Lock has to skip it.
        /// </summary>
        public ApplicationGrantInfo(string key, string valuetype, UasVersion startVersion, UasVersion endVersion)
            : this(key, valuetype, startVersion, endVersion, null)
        {
        }


        [XmlAttribute("key")]
        public string Key
        {
            get { return _key; }
            set
            {
                DemandWriteAccess();
                _key = value;
            }
        }

        [XmlAttribute("valueType")]
        public string ValueType
        {
            get { return _valueType; }
            set { _valueType = value; }
        }

        [XmlAttribute("value")]
        public string Value
        {
            get { return _value; }
            set
            {
                DemandWriteAccess();
                _value = value;
            }
        }

        [XmlAttribute("minValue")]
        public string MinValue
        {
            get { return _minValue; }
            set
            {
                DemandWriteAccess();
                _minValue = value;
            }
        }

        [XmlAttribute("maxValue")]
        public string MaxValue
        {
            get { return _maxValue; }
            set
            {
                DemandWriteAccess();
                _maxValue = value;
            }
        }

        /// <summary>
        /// It has no XML attribute, so XmlSerializer writes this class-typed property as a child
        /// element rather than an attribute.
        /// </summary>
        public UasVersion StartVersion
        {
            get { return _startVersion; }
            set
            {
                DemandWriteAccess();
                _startVersion = value;
            }
        }

        public UasVersion EndVersion
        {
            get { return _endVersion; }
            set
            {
                DemandWriteAccess();
                _endVersion = value;
            }
        }

        public ListValue ListValue
        {
            get { return _listValue; }
            set
            {
                DemandWriteAccess();
                _listValue = value;
            }
        }

        [XmlAttribute("resourceID")]
        public string ResourceID
        {
            get { return _resourceID; }
            set
            {
                DemandWriteAccess();
                _resourceID = value;
            }
        }

        [XmlAttribute("helpID")]
        public string HelpID
        {
            get { return _helpID; }
            set
            {
                DemandWriteAccess();
                _helpID = value;
            }
        }

        [XmlAttribute("unit")]
        public string Unit
        {
            get { return _unit; }
            set
            {
                DemandWriteAccess();
                _unit = value;
            }
        }

        #region internals

        /// <summary>
        /// Calling SetReadOnly on this object alone would still let callers edit the version and
        /// list objects through their own setters, so each of them is frozen too. The list value is
        /// checked for null because the four-argument constructor leaves it null.
        /// </summary>
        internal void Lock()
        {
            SetReadOnly();
            _startVersion.SetReadOnly();
            _endVersion.SetReadOnly();
            if (_listValue != null)
            {
                _listValue.SetReadOnly();
            }
        }

        #endregion

        #region Members

        private string _key;
        private string _valueType;
        private string _value;
        private string _minValue;
        private string _maxValue;
        private string _unit;
        private string _resourceID;
        private string _helpID;
        private UasVersion _startVersion = new UasVersion();
        private UasVersion _endVersion = new UasVersion();
        private ListValue _listValue = new ListValue();

        #endregion
    }
}
