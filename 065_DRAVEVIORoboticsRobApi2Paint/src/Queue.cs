using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using System.Linq;
using DRAVEVIO.Robotics.RobApi2.Parser;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    /// <summary>
    /// A class representing the work queue in the RAPID execution task.
    /// </summary>
    public class Queue : ResourceBase<QueueChangedEventArgs>
    {
        /// <summary>
        /// Both the fetch and the subscription use this URL, and the resource state is looked up by
        /// it again when reading the "length" property.
        /// </summary>
        string _url = "/rw/paint/queue";
        /// <summary>
        /// Each subscription callback replaces the contents of this list, and every change event
        /// hands out this same instance.
        /// </summary>
        List<QueueEntry> _queueEntries = new List<QueueEntry>();

        /// <summary>
        /// Constructor. Do not instantiate this class. Instead, use the Connection.Paint.JobQueue
        /// </summary>
        internal Queue(RwsTransport transport) :
            base(transport)
        { }

        /// <summary>
        /// Returns the list with all the available job queues.
        /// </summary>
        /// <returns>A list with all the available job queues.</returns>
        public async Task<IEnumerable<QueueEntry>> GetQueueAsync()
        {
            return await GetQueueEntryList().ConfigureAwait(false);
        }

        async Task<List<QueueEntry>> GetQueueEntryList()
        {
            // If the reply is not a ResourceState, the cast yields null and the result is an empty
            // list, not an exception.
            ResourceState resourceState = (await GetAppStateAsync()).State as ResourceState;
            return ResourceStateToQueueEntries(resourceState);
        }

        private List<QueueEntry> ResourceStateToQueueEntries(ResourceState resourceState)
        {
            List<QueueEntry> list = new List<QueueEntry>();
            if (resourceState != null)
            {
                // int.Parse throws when "length" is missing or not numeric. If the resource for
                // _url is absent, GetResource may return null.
                int length = int.Parse(resourceState.GetResource(_url).GetResourceProperty("length").Value);

                var result = resourceState.Resources.Where(x => x.TypeName.Equals("queue-entry", System.StringComparison.OrdinalIgnoreCase));

                // The reported length must equal the number of queue-entry resources actually
                // received. A mismatch means an incomplete reply, and it throws rather than
                // returning a partial queue. For example, length 3 with 2 entries throws.
                if (length != result.Count()) { throw new RobApi2Exception("error in communication"); }

                foreach (DRAVEVIO.Robotics.RobApi2.Parser.Resource res in result)
                {
                    list.Add(new QueueEntry(res));
                }
            }

            return list;
        }

        /// <summary>
        /// Method returning the entry with a requested id. If non is found, NULL is returned!
        /// </summary>
        /// <param name="id">Id of the queue item requested.</param>
        /// <returns> Queue entry with requested id or NULL</returns>
        public async Task<QueueEntry> GetQueueEntryAsync(int id)
        {
            // This fetches the whole queue on every call. If ids are duplicated, only the first
            // match is returned.
            return (await GetQueueAsync()).Where(s => s.Id == id).FirstOrDefault();
        }

        protected override void SubscriptionCallBack(AppState data)
        {
            ResourceState resourceState = data.State as ResourceState;

            // Only notifications that carry a "queue" resource refresh the list. The name
            // comparison here is case-sensitive, unlike the one for "queue-entry".
            if (resourceState != null && resourceState.Resources.Where(x => x.TypeName == "queue").Count() > 0)
            {
                List<QueueEntry> list = ResourceStateToQueueEntries(resourceState);
                // The list is cleared and refilled in place, so event args already given to
                // handlers show the new contents too.
                _queueEntries.Clear();
                _queueEntries.AddRange(list);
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
