using System;
using System.Collections.Generic;
using System.Threading;
using DDELibrary;

namespace DRAVEVIO.Robotics.Paint.DDEClientLib
{
    /// <summary>
    /// A client of one DDE service. It holds a conversation on the service's System topic to know
    /// whether the server is there, retries it every few seconds while it is not, and opens one
    /// conversation per channel (topic) while it is.
    /// </summary>
    public class DDEClientConnection
    {
        private const string SystemTopic = "System";
        private const int RetryPeriod = 5000;

        private readonly DDEClientLocation _location;
        private readonly Timer _retry;
        private IntPtr _system;

        public event OnConnectionStateChangeDelegate OnConnectionStateChanged;

        public DDEClientConnection(DDEClientLocation location)
        {
            _location = location;
            Channels = new DDEClientChannelList(this);
            DdeMl.Disconnected += DdeMl_Disconnected;
            _retry = new Timer(state => CheckConnection(), null, 0, RetryPeriod);
        }

        public static DDEClientLocation[] EnumerateServers()
        {
            return DdeMl.EnumerateServers();
        }

        public DDEClientLocation Location
        {
            get { return _location; }
        }

        public bool Connected
        {
            get { return _system != IntPtr.Zero; }
        }

        public DDEClientChannelList Channels { get; private set; }

        /// <summary>The topics the server lists in its System topic ("Topics" item).</summary>
        public string[] EnumerateTopics()
        {
            bool ok;
            return Split(DdeMl.Transaction(_system, "Topics", TransactionType.XTYP_REQUEST, null, out ok));
        }

        /// <summary>The items the server lists for a topic ("TopicItemList" item).</summary>
        public string[] EnumerateItems(string topic)
        {
            IntPtr conv = DdeMl.Connect(_location.ServiceName, topic);
            bool ok;
            string[] items = Split(DdeMl.Transaction(conv, "TopicItemList", TransactionType.XTYP_REQUEST, null, out ok));
            DdeMl.Disconnect(conv);
            return items;
        }

        private static string[] Split(string list)
        {
            if (string.IsNullOrEmpty(list))
            {
                return new string[0];
            }
            return list.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private void CheckConnection()
        {
            if (Connected)
            {
                return;
            }
            _system = DdeMl.Connect(_location.ServiceName, SystemTopic);
            if (Connected)
            {
                foreach (DDEClientChannel channel in Channels)
                {
                    channel.Connect();
                }
                FireStateChanged();
            }
        }

        private void DdeMl_Disconnected(IntPtr conv)
        {
            if (conv == _system)
            {
                _system = IntPtr.Zero;
                foreach (DDEClientChannel channel in Channels)
                {
                    channel.Disconnect();
                }
                FireStateChanged();
            }
        }

        private void FireStateChanged()
        {
            OnConnectionStateChangeDelegate handler = OnConnectionStateChanged;
            if (handler != null)
            {
                handler(this);
            }
        }
    }

    /// <summary>The channels (one per topic) of a connection.</summary>
    public class DDEClientChannelList : IEnumerable<DDEClientChannel>
    {
        private readonly DDEClientConnection _connection;
        private readonly List<DDEClientChannel> _channels = new List<DDEClientChannel>();

        internal DDEClientChannelList(DDEClientConnection connection)
        {
            _connection = connection;
        }

        public DDEClientChannel Add(string topic)
        {
            DDEClientChannel channel = new DDEClientChannel(_connection, topic);
            lock (_channels)
            {
                _channels.Add(channel);
            }
            channel.Connect();
            return channel;
        }

        public int Count
        {
            get { return _channels.Count; }
        }

        public IEnumerator<DDEClientChannel> GetEnumerator()
        {
            lock (_channels)
            {
                return new List<DDEClientChannel>(_channels).GetEnumerator();
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
