using DRAVEVIO.Robotics.Controllers.EventLogDomain;
using Adapters = DRAVEVIO.Robotics.Controllers.EventLogDomain.Adapters;
using System.ComponentModel;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>
    /// Internal implementation class which contains a group of messages belonging to a certain log.
    /// This class does not have an exposed API but is used by the <see cref="EventLog"/> and
    /// <see cref="EventLogDomain.EventLog"/> implementations.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class EventLogCategory : NamedObject, IUrlBoundObject
    {
        /// <summary>
        /// The log that owns this category; the category's URL and clearing both go through it.
        /// </summary>
        private EventLog _log;
        private int _id;
        private string _localName;
        private Url _url;

        public EventLogCategory(int id, string name, string localizedName, EventLog log) : base(name)
        {
            _log = log;
            _id = id;
            // The URL is the owning log's URL plus "/" and the id formatted in the controller's
            // system culture, e.g. log URL ".../elog" and id 3 give ".../elog/3".
            _url = log.Url + ("/" + id.ToString(log.Controller.SystemCulture));
            _localName = localizedName;
        }

        public int Id
        {
            get { return _id; }
        }
        public EventLog Log
        {
            get { return _log; }
        }

        public string LocalizedName
        {
            get { return _localName; }
        }

        public Url Url
        {
            get
            {
                return _url;
            }
        }

        /// <summary>
        /// Clears the category on the controller first, then drops the locally held messages for
        /// this id from the owning log.
        /// </summary>
        public void Clear()
        {
            using (Adapters.EventLog log = new Adapters.EventLog(_url))
                log.Clear();
            _log.Clear(_id);
        }

        public System.Collections.Generic.Stack<EventLogMessage> UpdateMessages(LinkedList<DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage> messages)
        {
            return _log.UpdateMessages(_id, messages);
        }
    }
}
