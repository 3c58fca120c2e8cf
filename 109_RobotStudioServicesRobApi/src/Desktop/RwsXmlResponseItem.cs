/*
 * Wraps one li element of an XHTML RWS reply as a response item. Each span becomes a Data entry
 * keyed by its class, a nested ul becomes SubItems built recursively, and the li's a elements are
 * exposed as links. Title and Type are read from the li's title and class attributes each time
 * they are requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace RobotStudio.Services.RobApi.Desktop
{
    public class RwsXmlResponseItem : IRwsResponseItem
    {
        public RwsXmlResponseItem(XElement elem)
        {
            _elem = elem;
            _data = new Dictionary<string, object>();
            // Seems the items are all as a one thing or all as another
            // so we don't have to fret too much if mixed data comes out of order for a given response
            foreach (var ne in _elem.Elements(_ns + "span"))
            {
                // A span without a class attribute gives a null key, which the dictionary rejects
                // by throwing.
                string name = (string)ne.Attribute("class");
                // A repeated class turns its value into a List<string>, and later repeats are
                // appended, e.g. two "x" spans with "1" and "2" give Data["x"] = ["1", "2"].
                if (_data.TryGetValue(name, out var existing))
                {
                    if (existing is string)
                    {
                        List<string> lst = new List<string>();
                        lst.Add((string)existing);
                        lst.Add(ne.Value);
                        _data[name] = lst;
                    }
                    else if (existing is List<string> existingList)
                    {
                        existingList.Add(ne.Value);
                    }
                }
                else
                    _data.Add(name, ne.Value);
            }
            // Only the first direct ul child is read; without one, SubItems stays null rather than
            // empty.
            var subItemsElem = _elem.Element(_ns+"ul");
            if (subItemsElem!=null)
            {
                SubItems = new List<IRwsResponseItem>();
                foreach (var e in subItemsElem.Elements(_ns+"li"))
                    SubItems.Add(new RwsXmlResponseItem(e));
            }
        }
        public string Title => (string)_elem.Attribute("title");
        public string Type => (string)_elem.Attribute("class");
        /// <summary>
        /// Shows at most five Data entries, then ",..." when there are more; list values print as
        /// their type name.
        /// </summary>
        public override string ToString()
        {
            var extras = String.Join(",", Data.Take(5).Select(kv => string.Format("{0}={1}", kv.Key, kv.Value)));
            if (Data.Count > 5) extras += ",...";
            return $"Type={Type} Title={Title} {extras}";
        }
        public IReadOnlyDictionary<string,object> Data => _data;
        /// <summary>
        /// Only single string values are returned; a key holding a list, or a missing key, gives
        /// null, or ArgumentException when ThrowForMissingData is set.
        /// </summary>
        public string this[string key]
        {
            get
            {
                if (_data.TryGetValue(key, out var val))
                {
                    if (val is string)
                        return (string)val;
                }
                if (ThrowForMissingData)
                    throw new ArgumentException(key);
                else
                    return null;
            }
        }
        public IList<IRwsResponseItem> SubItems { get; private set; }
        /// <summary>
        /// Re-queried from the element on each enumeration.
        /// </summary>
        public IEnumerable<RwsResponseLink> Links
        {
            get
            {
                return from elem in _elem.Elements(_ns + "a")
                       select new RwsResponseLink
                       {
                           Href = (string)elem.Attribute("href"),
                           Rel = (string)elem.Attribute("rel")
                       };
            }
        }
        public bool ThrowForMissingData { get; set; }

        private static readonly XNamespace _ns = "http://www.w3.org/1999/xhtml";
        private XElement _elem;
        private Dictionary<string,object> _data;
    }
}
