/*
 * Reads the controller's paint queue at /rw/paint/queue and turns it into QueueEntry objects,
 * either on demand or when subscription updates arrive. GetQueueAsync and GetQueueEntryAsync fetch
 * fresh state on every call. ResourceStateToQueueEntries does the conversion for both paths and
 * checks the reported length against the entries found. The subscription callback stores its
 * result in _queueEntries before raising the change event, whose arguments are built from that
 * field.
 */
using DRAVEVIO.Robotics.RobApi2.Parser;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    public class Queue : ResourceBase<QueueChangedEventArgs>
    {
        private string _url = "/rw/paint/queue";
        /// <summary>
        /// Filled only by the subscription callback; GetQueueAsync neither reads nor updates it.
        /// </summary>
        private List<QueueEntry> _queueEntries = new List<QueueEntry>();
        internal Queue(RwsTransport transport) : base(transport)
        {}

        /// <summary>
        /// Returns current paint queue
        /// </summary>
        /// <returns>List of queue entries</returns>
        public async System.Threading.Tasks.Task<IEnumerable<QueueEntry>> GetQueueAsync()
        {
            return await GetQueueEntryList();
        }

        /// <summary>
        /// Returns the current queue entries from RWS
        /// </summary>
        /// <returns>List of queue entries</returns>
        private async System.Threading.Tasks.Task<List<QueueEntry>> GetQueueEntryList()
        {
            AppState state = await GetAppStateAsync(this._url);
            ResourceState resourceState = state.State as ResourceState;
            return this.ResourceStateToQueueEntries(resourceState);
        }

        /// <summary>
        /// Converts retrieved RWS resource state to queue entries.
        /// Throws exception if urls length does not match of entries returned
        /// </summary>
        /// <param name="resourceState">RWS resource state</param>
        /// <returns>List of queue entries</returns>
        private List<QueueEntry> ResourceStateToQueueEntries(ResourceState resourceState)
        {
            List<QueueEntry> queueEntries = new List<QueueEntry>();
            // A null state, including a failed cast in the caller, yields an empty list rather
            // than an error.
            if (resourceState != null)
            {
                Resource res = resourceState.GetResource(this._url);
                // The queue's "length" property must parse as an integer, or int.Parse throws. For
                // example, a length of "3" with three queue-entry resources passes, while a length
                // of "3" with two entries throws below.
                int length = int.Parse(res.GetResourceProperty("length").Value);
                // The type name is matched ignoring case, unlike the exact "queue" match in the
                // callback.
                IEnumerable<Resource> entries = resourceState.Resources.Where(x => x.TypeName.Equals("queue-entry", StringComparison.InvariantCultureIgnoreCase));
                if (length != entries.Count())
                {
                    throw new RobApi2Exception("error in communication");
                }
                foreach (Resource entry in entries)
                {
                    queueEntries.Add(new QueueEntry(entry));
                }
            }

            return queueEntries;
        }

        /// <summary>
        /// Returns specified queue entry
        /// </summary>
        /// <param name="id">Identifier</param>
        /// <returns>Queue entry</returns>
        public async System.Threading.Tasks.Task<QueueEntry> GetQueueEntryAsync(int id)
        {
            IEnumerable<QueueEntry> queueEntries = await GetQueueAsync();
            // Fetches the whole queue, then returns the first entry with the id, or null if none
            // matches.
            return queueEntries.Where(x => x.Id == id).FirstOrDefault();
        }

        protected override void SubscriptionCallBack(AppState data)
        {
            var state = data.State as ResourceState;
            IEnumerable<Resource> queueResource = state != null ? state.Resources.Where(x => x.TypeName == "queue") : Enumerable.Empty<Resource>();
            // Updates without a "queue" resource are ignored, so the cache keeps its last contents
            // and no event fires.
            if (queueResource.Count() > 0)
            {
                List<QueueEntry> queueEntries = ResourceStateToQueueEntries(state);
                // The cache must be refilled before FireChangedEvent, because GetEventArgs reads
                // _queueEntries.
                _queueEntries.Clear();
                _queueEntries.AddRange(queueEntries);
                FireChangedEvent();
            }
        }

        protected override QueueChangedEventArgs GetEventArgs()
        {
            return new QueueChangedEventArgs(_queueEntries);
        }

        protected override string GetUrl()
        {
            return _url;
        }
    }

}
