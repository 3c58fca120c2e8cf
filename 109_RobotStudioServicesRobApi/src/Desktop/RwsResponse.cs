using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Desktop
{
    public abstract class RwsResponseBase : IRwsResponse
    {
        public RwsResponseBase()
        {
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

    public class RwsResponseRaw : IRwsResponseRaw
    {
        public RwsResponseRaw(HttpResponseMessage msg)
        {
            _msg = msg;
        }
        public IRwsError Error { get; internal set; }
        public Task<Stream> GetStreamAsync() => _msg.Content.ReadAsStreamAsync();

        public async Task<byte[]> GetBytesAsync(int numBytes)
        {
            if (numBytes < 0)
                return await _msg.Content.ReadAsByteArrayAsync().ConfigureAwait(false);

            using (var stream = await _msg.Content.ReadAsStreamAsync().ConfigureAwait(false))
            {
                var buf = new byte[numBytes];
                var bytesRead = await stream.ReadAsync(buf, 0, numBytes).ConfigureAwait(false);
                return bytesRead == numBytes ? buf : buf.Take(bytesRead).ToArray();
            }
        }

        public Task<string> GetTextAsync() => _msg.Content.ReadAsStringAsync();

        private HttpResponseMessage _msg;
    }
}
