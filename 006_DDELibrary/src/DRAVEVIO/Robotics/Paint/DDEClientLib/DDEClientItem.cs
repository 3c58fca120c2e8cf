namespace DRAVEVIO.Robotics.Paint.DDEClientLib
{
    /// <summary>
    /// One item of a channel. Its value is text: the last value the server sent (advise) or gave
    /// on request; writing it pokes the server.
    /// </summary>
    public class DDEClientItem
    {
        public enum ItemState
        {
            /// <summary>No value yet: the channel has no conversation.</summary>
            NotConnected,
            OK,
            /// <summary>The server refused the item.</summary>
            Incompatible,
            /// <summary>The last request or poke failed; the value is the last one known.</summary>
            OutOfDate
        }

        private string _value;

        public event OnItemChangeDelegate OnItemChanged;

        internal DDEClientItem(DDEClientChannel channel, string name)
        {
            Channel = channel;
            Name = name;
        }

        public string Name { get; private set; }

        public DDEClientChannel Channel { get; private set; }

        /// <summary>Free for the owner (the data server keeps its tag here).</summary>
        public object Tag { get; set; }

        public ItemState State { get; private set; }

        public string Value
        {
            get
            {
                if (!Channel.Advise && Channel.Connected)
                {
                    bool ok;
                    string value = Channel.Request(this, out ok);
                    if (ok)
                    {
                        Update(value);
                    }
                    else
                    {
                        State = ItemState.OutOfDate;
                    }
                }
                return _value;
            }
            set
            {
                if (Channel.Poke(this, value))
                {
                    Update(value);
                }
                else
                {
                    State = Channel.Connected ? ItemState.Incompatible : ItemState.NotConnected;
                }
            }
        }

        internal void SetState(ItemState state)
        {
            State = state;
        }

        internal void Update(string value)
        {
            bool changed = value != _value || State != ItemState.OK;
            _value = value;
            State = ItemState.OK;
            OnItemChangeDelegate handler = OnItemChanged;
            if (changed && handler != null)
            {
                handler(this);
            }
        }
    }
}
