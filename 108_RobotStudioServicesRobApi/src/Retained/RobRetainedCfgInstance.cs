/*
 * Holds one configuration instance's attribute values as a string dictionary and reads them back,
 * falling back to the parent type's attribute defaults when a value is absent. Instances built
 * from parsed data carry a parent type; instances copied from a RobCfgInstance have none, so they
 * never supply defaults. Reads come raw, converted with the invariant culture, or as a detached
 * case-insensitive copy, while InternalSetValue changes the stored dictionary in place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.Retained
{
    [DebuggerDisplay("{ToString()}")]
    public class RobRetainedCfgInstance
    {
        private RobRetainedCfgInstance(ulong instanceId, Dictionary<string, string> values, bool readOnly)
        {
            // The dictionary passed in is kept as is, not copied here.
            _values = values;
            InstanceId = instanceId;
            this.ReadOnly = readOnly;
        }

        internal RobRetainedCfgInstance(RobRetainedCfgType parent, CfgParsedInstance parsedInst, bool readOnly) :
            this(parsedInst.InstanceId, parsedInst.Data, readOnly)
        {
            _parent = parent;
        }

        internal RobRetainedCfgInstance(RobCfgInstance cfgInstance) :
            this(cfgInstance.InstanceId, cfgInstance.GetValues(), cfgInstance.ReadOnly)
        {
        }

        public ulong InstanceId { get; private set; }
        public bool ReadOnly { get; private set; }

        public string Name
        {
            get
            {
                string val = null;
                // Yields null when there is no "name" entry; unlike GetValue it never falls back
                // to a parent default.
                _values.TryGetValue("name", out val);
                return val;
            }
        }

        public string GetValue(string attribName)
        {
            string val;
            if (_values.TryGetValue(attribName, out val))
                return val;

            // Without a parent, attrib is null and the method returns null.
            var attrib = _parent?.Attributes[attribName];
            if (attrib != null)
                return attrib.Default;

            return null;
        }
        public T GetValue<T>(string attribName, T defaultVal = default(T))
        {
            string strVal = this.GetValue(attribName);
            // An empty string counts as missing too, so "" for an int returns defaultVal rather
            // than failing to convert.
            if (string.IsNullOrEmpty(strVal))
                return defaultVal;
            // Because of the invariant culture, "1.5" converts to 1.5 on any machine locale; text
            // that cannot convert throws.
            return (T)Convert.ChangeType(strVal, typeof(T), CultureInfo.InvariantCulture);
        }
        public Dictionary<string,string> GetValues()
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (_parent != null)
            {
                // Keys come from the parent's attribute list, so stored values for names the
                // parent lacks are left out, and Add throws if two attribute names differ only in
                // case.
                foreach (var attrib in _parent.Attributes)
                    values.Add(attrib.Name, GetValue(attrib.Name));
            }
            else
            {
                // With no parent the result is a copy of the raw values only, with no defaults.
                return _values.ToDictionary(i => i.Key, i => i.Value, StringComparer.OrdinalIgnoreCase);
            }
            return values;
        }

        public string this[string attribName]
        {
            get
            {
                return GetValue(attribName);
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Only stored values appear, sorted by key, each followed by a space.
            foreach (string name in _values.Keys.OrderBy(x => x))
            {
                sb.Append(name);
                sb.Append('=');
                sb.Append(_values[name]);
                sb.Append(' ');
            }
            return sb.ToString();
        }

        internal void InternalSetValue(string name, string val)
        {
            _values[name] = val;
        }

        private RobRetainedCfgType _parent;
        private Dictionary<string, string> _values;
    }
}
