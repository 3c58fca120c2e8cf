/*
 * Wraps one XHTML li element from an RWS reply as a response item. The constructor reads every
 * direct span child into a map keyed by its class attribute and turns a nested ul into child items
 * recursively. Title, Type and Links read the element's attributes and anchors on demand.
 */
using System.Linq;

namespace RobotStudio.Services.RobApi.Transport.RWS
{
    using System.Collections.Generic;
    using System.Xml.Linq;

    public class RwsXmlResponseItem : IRwsResponseItem
    {
        private static readonly XNamespace _ns = "http://www.w3.org/1999/xhtml";
        private XElement _elem;
        /// <summary>
        /// A value is a string for a class seen once and becomes a List&lt;string&gt; once the same
        /// class repeats.
        /// </summary>
        private Dictionary<string, object> _data;

        public RwsXmlResponseItem(XElement elem)
        {
            _elem = elem;

            _data = new Dictionary<string, object>();
            // Find any number of key/value entries using different class names
            foreach (var dataElem in _elem.Elements(_ns + "span"))
            {
                string dataElemClass = (string) dataElem.Attribute("class");
                // For three spans of class x holding a, b and c, the entry goes from a to the list
                // [a, b] and then [a, b, c], keeping document order.
                if (_data.TryGetValue(dataElemClass, out var existingObj))
                {
                    if (existingObj is string existing)
                    {
                        // Need to turn this into a list
                        var newList = new List<string>();
                        newList.Add(existing);
                        newList.Add(dataElem.Value);
                        _data[dataElemClass] = newList;
                    }
                    else if (existingObj is List<string> existingLst)
                    {
                        existingLst.Add(dataElem.Value);
                    }
                }
                else
                {
                    _data.Add(dataElemClass, dataElem.Value);
                }
            }

            var dataList = _elem.Element(_ns + "ul");
            if (dataList != null)
            {
                // SubItems stays null when there is no nested ul and is an empty list for an empty
                // ul.
                SubItems = new List<IRwsResponseItem>();
                foreach (var e in dataList.Elements(_ns + "li"))
                {
                    SubItems.Add(new RwsXmlResponseItem(e));
                }
            }
        }

        public string Title
        {
            get { return (string)_elem.Attribute("title"); }
        }

        public string Type
        {
            get { return (string)_elem.Attribute("class"); }
        }

        public override string ToString()
        {
            // Shows at most five entries and appends ,... when there are more; list values print
            // as their type name.
            string ret = string.Join(",", Data.Take(5).Select(kv => $"{kv.Key}={kv.Value}"));
            if (Data.Count > 5)
            {
                ret += ",...";
            }
            return $"Type={Type} Title={Title} {ret}";
        }

        public IReadOnlyDictionary<string, object> Data
        {
            get { return _data; }
        }

        public string this[string key]
        {
            get
            {
                // Only single string values are returned; a key holding a list is treated like a
                // missing key.
                if (_data.TryGetValue(key, out var value) && value is string stringVal)
                {
                    return stringVal;
                }
                // False by default, so a missing key yields null unless a caller turns this on.
                if (ThrowForMissingData)
                {
                    throw new System.ArgumentException(key);
                }
                return null;
            }
        }

        public IList<IRwsResponseItem> SubItems { get; private set; }

        public IEnumerable<RwsResponseLink> Links
        {
            get
            {
                // Built lazily: each enumeration reads the anchors again and creates fresh link
                // objects.
                return _elem.Elements(_ns + "a")
                    .Select(e => new RwsResponseLink
                    {
                        Href = (string)e.Attribute("href"),
                        Rel = (string)e.Attribute("rel")
                    });
            }
        }

        public bool ThrowForMissingData { get; set; }
    }
}
