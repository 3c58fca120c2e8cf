/*
 * Holds the parsed result of one RWS request. Subclasses add items through AddItem while parsing,
 * and the client sets Error and Location from the HTTP reply. For paged replies, ParseResponseText
 * runs once per page on the same instance, so items from every page pile up in one list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Transport.RWS
{
    public abstract class RwsResponseBase : IRwsResponse
    {
        public RwsResponseBase()
        {
            // Items is a live read-only view over _items, so items added later through AddItem
            // show up in it without rebuilding.
            this.Items = new ReadOnlyCollection<IRwsResponseItem>(_items);
        }

        protected void AddItem(IRwsResponseItem item)
        {
            _items.Add(item);
        }
        public IReadOnlyList<IRwsResponseItem> Items { get; }
        public bool IsJson { get; protected set; }
        public IRwsError Error { get; internal set; }
        public string Location { get; internal set; }

        /// <summary>
        /// Both shown implementations add the page's items and set nextUrl to the following page's
        /// address, or to null on the last page.
        /// </summary>
        public abstract void ParseResponseText(string text, out string nextUrl);

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (IRwsResponseItem item in Items)
            {
                sb.AppendLine("Item Type=" + item.Type + " Title=" + item.Title);
                foreach (var data in item.Data)
                    sb.AppendLine(string.Format("  {0} = {1}", data.Key, data.Value));
            }
            return sb.ToString();
        }

        private List<IRwsResponseItem> _items = new List<IRwsResponseItem>();
    }
}
