using System;
using System.Collections.Generic;
using DDELibrary;

namespace DRAVEVIO.Robotics.Paint.DDEClientLib
{
    /// <summary>
    /// A conversation on one topic of a connection, with the items read and written on it. With
    /// Advise on, the server sends every change of the items (advise loops); with it off, an item
    /// is requested when its value is read.
    /// </summary>
    public class DDEClientChannel
    {
        private readonly DDEClientConnection _connection;
        private IntPtr _conv;
        private bool _advise;

        internal DDEClientChannel(DDEClientConnection connection, string topic)
        {
            _connection = connection;
            Topic = topic;
            Items = new DDEClientItemList(this);
            DdeMl.AdviseData += DdeMl_AdviseData;
        }

        public string Topic { get; private set; }

        public DDEClientItemList Items { get; private set; }

        internal bool Connected
        {
            get { return _conv != IntPtr.Zero; }
        }

        public bool Advise
        {
            get { return _advise; }
            set
            {
                _advise = value;
                foreach (DDEClientItem item in Items)
                {
                    StartOrStopAdvise(item, value);
                }
            }
        }

        internal void Connect()
        {
            if (!_connection.Connected || Connected)
            {
                return;
            }
            _conv = DdeMl.Connect(_connection.Location.ServiceName, Topic);
            foreach (DDEClientItem item in Items)
            {
                if (_advise)
                {
                    StartOrStopAdvise(item, true);
                }
            }
        }

        internal void Disconnect()
        {
            DdeMl.Disconnect(_conv);
            _conv = IntPtr.Zero;
            foreach (DDEClientItem item in Items)
            {
                item.SetState(DDEClientItem.ItemState.NotConnected);
            }
        }

        internal void StartOrStopAdvise(DDEClientItem item, bool start)
        {
            bool ok;
            DdeMl.Transaction(_conv, item.Name, start ? TransactionType.XTYP_ADVSTART : TransactionType.XTYP_ADVSTOP, null, out ok);
            if (start && !ok && Connected)
            {
                item.SetState(DDEClientItem.ItemState.Incompatible);
            }
        }

        internal string Request(DDEClientItem item, out bool ok)
        {
            return DdeMl.Transaction(_conv, item.Name, TransactionType.XTYP_REQUEST, null, out ok);
        }

        internal bool Poke(DDEClientItem item, string value)
        {
            bool ok;
            DdeMl.Transaction(_conv, item.Name, TransactionType.XTYP_POKE, value, out ok);
            return ok;
        }

        private void DdeMl_AdviseData(IntPtr conv, string itemName, string value)
        {
            if (conv != _conv)
            {
                return;
            }
            foreach (DDEClientItem item in Items)
            {
                if (string.Compare(item.Name, itemName, true) == 0)
                {
                    item.Update(value);
                }
            }
        }
    }

    /// <summary>The items of a channel.</summary>
    public class DDEClientItemList : IEnumerable<DDEClientItem>
    {
        private readonly DDEClientChannel _channel;
        private readonly List<DDEClientItem> _items = new List<DDEClientItem>();

        internal DDEClientItemList(DDEClientChannel channel)
        {
            _channel = channel;
        }

        public DDEClientItem Add(string name)
        {
            DDEClientItem item = new DDEClientItem(_channel, name);
            lock (_items)
            {
                _items.Add(item);
            }
            if (_channel.Advise)
            {
                _channel.StartOrStopAdvise(item, true);
            }
            return item;
        }

        public void Remove(DDEClientItem item)
        {
            bool removed;
            lock (_items)
            {
                removed = _items.Remove(item);
            }
            if (removed && _channel.Advise)
            {
                _channel.StartOrStopAdvise(item, false);
            }
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public IEnumerator<DDEClientItem> GetEnumerator()
        {
            lock (_items)
            {
                return new List<DDEClientItem>(_items).GetEnumerator();
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
