/*
 * Parses the JSON form of an RWS reply. The text is deserialized into RwsJsonResult through data
 * contracts, the "next" entry of _links gives the following page, and each _embedded._state entry
 * becomes one RwsJsonResponseItem. Items keep string, int and double values as strings and have no
 * sub-items or links.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml.Linq;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.Desktop
{
    public class RwsJsonResponse : RwsResponseBase
    {
        public RwsJsonResponse()
        {
            IsJson = true;
        }

        /// <summary>
        /// Every page must contain _links and _embedded._state; each page's text is also written to
        /// the log.
        /// </summary>
        public override void ParseResponseText(string text, out string nextUrl)
        {
            InternalLoggerHelper.AddToRobApiLog(text);
            var s = new MemoryStream(Encoding.UTF8.GetBytes(text));
            var json = new DataContractJsonSerializer(typeof(RwsJsonResult), _serializerSettings);
            var result = (RwsJsonResult)json.ReadObject(s);
            // The href is HTML-decoded, so an "&amp;" in it becomes "&".
            if (result.Links.TryGetValue("next", out RwsJsonLink next))
                nextUrl = WebUtility.HtmlDecode(next.HRef);
            else
                nextUrl = null;
            foreach (var st in result.Embedded.State)
            {
                var item = new RwsJsonResponseItem(st);
                AddItem(item);
            }
        }

        /// <summary>
        /// UseSimpleDictionaryFormat reads JSON objects as dictionaries keyed by property name,
        /// which _links and each _state entry need.
        /// </summary>
        static readonly DataContractJsonSerializerSettings _serializerSettings = new DataContractJsonSerializerSettings
        {
            UseSimpleDictionaryFormat = true
        };
    }

    public class RwsJsonResponseItem : IRwsResponseItem
    {
        /// <summary>
        /// _title and _type must be present; a missing key throws KeyNotFoundException, and a value
        /// that is not a string throws InvalidCastException.
        /// </summary>
        public RwsJsonResponseItem(Dictionary<string,object> state)
        {
            Title = (string)state["_title"];
            Type = (string)state["_type"];
            foreach(var kv in state)
            {
                string key = kv.Key;
                if (key == "_title" || key == "_type" || key == "_links")
                    continue;
                // One leading underscore is stripped, e.g. "_value" is stored as "value"; if
                // "value" and "_value" both appear, Add throws ArgumentException.
                if (key.StartsWith("_"))
                    key = key.Substring(1);
                // Doubles use the invariant culture, so 1.5 is always stored as "1.5"; values of
                // any type other than string, int or double are skipped.
                if (kv.Value is string s)
                    _data.Add(key, s);
                else if (kv.Value is int i)
                    _data.Add(key, i.ToString());
                else if (kv.Value is double d)
                    _data.Add(key, d.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            // no subitems for JSON
            this.SubItems = new List<IRwsResponseItem>();
        }

        public string Title { get; }
        public string Type { get; }
        public IReadOnlyDictionary<string, object> Data => _data;
        /// <summary>
        /// Returns the stored string for key; a missing key returns null, or throws
        /// ArgumentException when ThrowForMissingData is set.
        /// </summary>
        public string this[string key]
        {
            get
            {
                if (_data.TryGetValue(key, out var v))
                    if (v is string s)
                        return s;
                if (ThrowForMissingData)
                    throw new ArgumentException(key);
                else
                    return null;
            }
        }
        public IList<IRwsResponseItem> SubItems { get; private set; }

        public IEnumerable<RwsResponseLink> Links => Enumerable.Empty<RwsResponseLink>(); // UI Data API does not do this for JSON

        public bool ThrowForMissingData { get; set; }

        private Dictionary<string, object> _data = new Dictionary<string, object>();
        private static readonly XNamespace _ns = "http://www.w3.org/1999/xhtml";
    }

    [DataContract]
    public class RwsJsonResult
    {
        [DataMember(Name = "_links")]
        public Dictionary<string, RwsJsonLink> Links { get; set; }
        [DataMember(Name = "_embedded")]
        public RwsJsonEmbedded Embedded { get; set; }
    }

    [DataContract]
    public class RwsJsonLink
    {
        [DataMember(Name = "href")]
        public string HRef { get; set; }
    }

    [DataContract]
    public class RwsJsonEmbedded
    {
        [DataMember(Name = "_state")]
        public Dictionary<string, object>[] State { get; set; }
    }
}
