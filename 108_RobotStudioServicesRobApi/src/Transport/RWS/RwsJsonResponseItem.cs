using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization.Json;
using RobotStudio.Services.RobApi.Transport;

namespace RobotStudio.Services.RobApi.Transport.RWS
{

    //
    // JSON mimics XML response so the API for consumers is fairly pleasant, the few things handled
    // differently are _on JSON only so that this implementations can translate it to XML equivalents, so that 
    // upper-level consumer code doesn't need to handle both forms.
    // 
    // XML parsing is more lenient, it won't error out no matter what tags/attribute it encounters, JSON however
    // is a lot more flexible and returns different fields depending on the selected format... this has been worked
    // around in the Savvy to find the items that are the least-common denominator between formats, and are consistent
    // for all requests.
    //
    public class RwsJsonResponseItem : IRwsResponseItem
    {
        /// <summary>
        /// Only strings are stored, with int and double converted, so the string indexer finds
        /// every kept field.
        /// </summary>
        Dictionary<string, object> _data = new Dictionary<string, object>();

        public RwsJsonResponseItem(Dictionary<string, object> state)
        {

            // _title and _type must exist and be strings, or the constructor throws.
            Title = (string)state["_title"];
            Type = (string)state["_type"];

            // copy out anything that's not url-related... if other things are somehow added, we'll read them too!
            foreach (var kv in state)
            {
                string key = kv.Key;
                if (key == "_title" || key == "_type" || key == "_links")
                    continue;

                // For example, "_value" is stored as "value". If "_x" and "x" both appear, Add
                // throws on the duplicate key.
                if (key.StartsWith("_")) // remove the leading underscore - it's not part of the meaningful name
                    key = key.Substring(1);

                // Values of any type other than string, int or double are dropped.
                if (kv.Value is string s)
                {
                    _data.Add(key, s);
                }
                else if (kv.Value is int i)
                {
                    _data.Add(key, i.ToString());
                }
                else if (kv.Value is double d)
                {
                    // Invariant culture keeps "." as the separator, so 0.5 stays "0.5" on any
                    // locale.
                    _data.Add(key, d.ToString(CultureInfo.InvariantCulture));
                }
            }
            // JSON items always have an empty, non-null SubItems list.
            SubItems = new List<IRwsResponseItem>();
        }

        public string Title { get; }
        public string Type { get; }

        public IReadOnlyDictionary<string, object> Data => _data;

        /// <summary>
        /// A missing key yields null unless ThrowForMissingData is set.
        /// </summary>
        public string this[string key] =>
            _data.TryGetValue(key, out var value) && value is string s 
                ? s
                : ThrowForMissingData ? throw new ArgumentException(key) : (string)null;

        public IList<IRwsResponseItem> SubItems { get; private set; }

        /// <summary>
        /// JSON items expose no links, because _links was skipped when copying fields.
        /// </summary>
        public IEnumerable<RwsResponseLink> Links => Enumerable.Empty<RwsResponseLink>();

        public bool ThrowForMissingData { get; set; }
    }
    
}
