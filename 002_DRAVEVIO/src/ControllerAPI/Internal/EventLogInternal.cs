/*
 * Provides the event log for one controller. Init builds the event-log root URL. GetCategories
 * then downloads a static domain list and, through a registry, a set of dynamic ones, merges them
 * and creates one EventLogDomain per category, each with its own lazily created adapter and
 * bounded message queue. UpdateMessages and Clear work through those domains, loading categories
 * first when the domain list is still null. GetDescriptors finds a message's text file through the
 * registry and parses it. Categories, registry and domains are cached in fields and dropped on
 * dispose or on disconnect, so the next call reloads them.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Xml;
    using System.Xml.XPath;

    using Adapters;

    /// <summary>
    /// internal wrapper
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class EventLogInternal : ControllerBoundObject
    {
        /// <summary>
        /// Appended to the event-log root URL in Init to form CommonLogUrl.
        /// </summary>
        private const string CommonLog = "/0";
        /// <summary>
        /// Appended to the controller URL in Init to form the event-log root URL that every domain
        /// URL hangs from.
        /// </summary>
        private const string EventLogs = "/EVENTLOGS";
        /// <summary>
        /// Cap on messages kept per domain queue; adding a 1025th message makes Enqueue drop the
        /// oldest one from the tail.
        /// </summary>
        private const int MaxQueue = 1024;

        /// <summary>
        /// Root adapter, created on first GetAdapter() call; if two threads race, only the first
        /// published instance is kept.
        /// </summary>
        private EventLogAdapter _adapter;
        private DRAVEVIO.Robotics.Url _commonLogUrl;
        private DRAVEVIO.Robotics.Url _url;
        /// <summary>
        /// Merged static and dynamic categories; null until LoadCategories runs, and reset to null
        /// by ClearCachedData.
        /// </summary>
        private List<EventLogCategoryInternal> _categories;
        /// <summary>
        /// One EventLogDomain per category, built by CreateDomains; null means not built yet, and
        /// GetDomain reads it directly, so callers check for null and call GetCategories first.
        /// </summary>
        private List<EventLogDomain> _domains;
        /// <summary>
        /// Parsed text registry, downloaded once and cached until ClearCachedData.
        /// </summary>
        private EventLogRegistry _registry;
        /// <summary>
        /// Lock keyed by the controller URL string, taken around category loading, clearing and
        /// descriptor lookup.
        /// </summary>
        private SmartLock _lock;
        /// <summary>
        /// Set after the first Dispose so later calls return at once.
        /// </summary>
        private bool _disposed;
        
        /// <summary>
        /// Compares only sequence numbers, which lets BinarySearch match a probe message that has
        /// nothing else set.
        /// </summary>
        private readonly AdaptMessageComparer _messageComparer =
            new AdaptMessageComparer();

        /// <summary>
        /// Initializes a new instance of the <see cref="EventLogInternal"/> class.
        ///
        /// Internal
        /// </summary>
        /// <param name="ctrl">
        /// The ctrl.
        /// </param>
        public EventLogInternal(ControllerInternal ctrl)
            : base(ctrl)
        {
            // Only the lock is created here; the URLs stay null until Init runs, so Url,
            // CommonLogUrl and every adapter built from them need Init first.
            _lock = new SmartLock((string)ctrl.Url);
        }

        #region Properties

        /// <summary>
        /// Gets CommonLogUrl.
        /// </summary>
        public DRAVEVIO.Robotics.Url CommonLogUrl
        {
            get
            {
                return _commonLogUrl;
            }
        }

        /// <summary>
        /// Gets Url.
        /// </summary>
        public DRAVEVIO.Robotics.Url Url
        {
            get
            {
                return _url;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Reads messages of a domain directly from the controller.
        /// </summary>
        /// <param name="id">
        /// The domain id.
        /// </param>
        /// <param name="start">
        /// The first sequence number.
        /// </param>
        /// <param name="maxNumberOfEvents">
        /// The maximum number of messages, -1 for all.
        /// </param>
        /// <returns>
        /// List of EventLogMessageInternal
        /// </returns>
        internal List<EventLogMessageInternal> GetMessages(int id, int start, int maxNumberOfEvents = -1)
        {
            List<EventLogMessageInternal> result = new List<EventLogMessageInternal>();
            // A fresh adapter on the domain's sub-URL, e.g. domain 3 maps to root + "/3"; it is
            // separate from the cached per-domain adapter and is disposed once the messages are
            // wrapped.
            EventLogAdapter adapter = new EventLogAdapter(ControllerInternal, DRAVEVIO.Robotics.Url.Append(Url, "/" + id.ToString()));
            List<EventLogMessage> messages = adapter.GetMessages(start, maxNumberOfEvents);

            // Each raw message is wrapped with a back reference to this log, through which it
            // later fetches its texts via GetDescriptors.
            result.AddRange(messages.Select(m => new EventLogMessageInternal(this, m)));
            adapter.Dispose();

            return result;
        }

        /// <summary>
        /// Gets the adapter for the event log root.
        /// </summary>
        /// <returns>
        /// The adapter.
        /// </returns>
        public EventLogAdapter GetAdapter()
        {
            // Double-checked creation: two threads may both build an adapter, but CompareExchange
            // publishes only the first and the loser disposes its own copy.
            if (_adapter == null)
            {
                EventLogAdapter adapter = new EventLogAdapter(ControllerInternal, _url);
                if (Interlocked.CompareExchange(ref _adapter, adapter, null) != null)
                {
                    adapter.Dispose();
                }
            }

            return _adapter;
        }

        /// <summary>
        /// Gets the number of messages in a domain.
        /// </summary>
        /// <param name="id">
        /// The domain id.
        /// </param>
        /// <returns>
        /// The message count.
        /// </returns>
        internal int GetMessageCount(int id)
        {
            // Uses the cached domain adapter, so the domain list must already exist; an unknown id
            // throws ArgumentException from GetDomain.
            return GetAdapter(id).EventCount;
        }

        /// <summary>
        /// The clear.
        /// </summary>
        public void Clear()
        {
            _lock.Lock(
                delegate
                {
                    // We need the categories to clear the system log as
                    // a side effect (yes, sick).
                    if (_domains == null)
                    {
                        GetCategories();
                    }

                    // Domain 0's adapter is asked to clear everything; if no category has id 0,
                    // GetDomain throws ArgumentException.
                    GetAdapter(0).ClearAll();
                });
        }

        /// <summary>
        /// The clear.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        public void Clear(int id)
        {
            _lock.Lock(
                delegate
                {
                    // Unlike Clear(), this does not load categories first, so the domain list must
                    // already be built; an unknown id throws ArgumentException.
                    EventLogDomain domain = GetDomain(id);
                    domain.GetAdapter().Clear();

                    // Clear the message queue as well.
                    domain.Queue.Clear();
                });
        }

        /// <summary>
        /// The dispose.
        /// </summary>
        /// <param name="disposing">
        /// The disposing.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Repeated calls return here, so cached domains are disposed only once.
            if (_disposed)
            {
                return;
            }

            // Disposes every cached domain and its adapter before the base class is disposed.
            ClearCachedData();

            _disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Get all log categories. Static categories are always loaded. Dynamic categories are fetched
        /// on first invokation, cached and updated for every call if necessary. If a dynamically loaded
        /// category is already present as a static one it gets ignored. All categories are loaded unless
        /// "readMessages" is set to false, in which case only id and name are fetched.
        /// </summary>
        /// <returns>
        /// List of EventLogCategoryInternal
        /// </returns>
        public List<EventLogCategoryInternal> GetCategories(bool readMessages = true)
        {
            _lock.Lock(
                delegate
                {
                    // Loading happens in two stages: readMessages=false stops after the
                    // categories, and a later call with true adds the domains to the already
                    // cached list.
                    if (_categories == null)
                    {
                        LoadCategories();
                    }

                    if (readMessages && _domains == null)
                    {
                        CreateDomains();
                    }
                });

            // Returns the cached list instance itself, which ClearCachedData later replaces with
            // null rather than emptying.
            return _categories;
        }

        /// <summary>
        /// If you have the domain and sequence numbers, than you can use this method to retrieve descriptors
        /// </summary>
        /// <param name="domainId"></param>
        /// <param name="messageNumber"></param>
        /// <returns></returns>
        public EventLogDescriptor GetDescriptors(int domainId, int messageNumber)
        {
            EventLogDescriptor descriptor = null;

            _lock.Lock(
                delegate
                {
                    // The registry maps the domain and message number to a localized text file
                    // path; a pair no registry range covers throws
                    // SystemDirectoryCorruptException.
                    string path = GetRegistry().GetTextPath(domainId, messageNumber);
                    // Downloads that file, or takes it from the download cache, and parses the
                    // descriptor for this one message.
                    descriptor = Parse(path, domainId, messageNumber);
                });

            return descriptor;
        }

        /// <summary>
        /// Initializes this object.
        /// </summary>
        public override void Init()
        {
            // E.g. controller URL U gives root U/EVENTLOGS and common log U/EVENTLOGS/0.
            _url = ControllerInternal.Url + EventLogInternal.EventLogs;
            _commonLogUrl = _url + EventLogInternal.CommonLog;
        }

        /// <summary>
        /// Updates the message queue for a specified domain.
        /// You can either
        /// 1. Get an update on what's new since the last update by passing an empty list, or
        /// 2. Reload a full quote (updating the queue) by supplying a quote.
        /// </summary>
        /// <param name="category">
        /// The category.
        /// </param>
        /// <param name="dest">
        /// The destination list
        /// </param>
        /// <returns>
        /// Stack of new messages
        /// </returns>
        public Stack<EventLogMessageInternal> UpdateMessages(int category, LinkedList<DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage> dest)
        {
            Stack<EventLogMessageInternal> returnList = null;

            lock (_lock)
            {
                // A null list means: refresh the internal queue and return only messages newer
                // than what it held. A non-null list is reconciled against a full reload instead.
                if (dest == null)
                { //refresh internal log and return new messages
                    returnList = RefreshInternalLog(category);
                }
                else
                { // refresh the given log
                    // Reloads every message of the domain from sequence 0 and syncs the queue to
                    // it before the caller's list is compared.
                    UpdateInternalLog(category);
                    // Returns queue entries that dest lacks and removes from dest, in place,
                    // entries no longer in the queue.
                    returnList = UpdateList(category, dest);
                }
            }
            return returnList;
        }

        /// <summary>
        /// Clears the cached data when the connection is lost.
        /// </summary>
        /// <param name="connected">
        /// The connected.
        /// </param>
        public override void HandleConnectionChanged(bool connected)
        {
            base.HandleConnectionChanged(connected);

            // On disconnect the caches are dropped, so categories, registry and domains are
            // rebuilt on the next call after reconnecting.
            if (!connected)
            {
                ClearCachedData();
            }
        }

        #endregion

        #region Methods tleft

        private XPathExpression CompileForCategories(XPathNavigator navigator, string expression)
        {
            XPathExpression expr = navigator.Compile(expression);
            // Binds the elog prefix to the domain-list namespace; without it the prefixed query in
            // ParseCategories could not be evaluated.
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(new NameTable());

            nsMgr.AddNamespace("elog", "urn:dravevio-robotics-elog-domains");
            expr.SetContext(nsMgr);

            return expr;
        }

        private void ClearCachedData()
        {
            lock (_lock)
            {
                _categories = null;
                _registry = null;

                // Each domain disposes its adapter before the list is emptied and nulled, so the
                // next GetCategories builds fresh domains and adapters.
                if (_domains != null)
                {
                    _domains.ForEach(
                         delegate(EventLogDomain d)
                         {
                             d.Dispose();
                         });
                    _domains.Clear();
                    _domains = null;
                }
            }
        }

        private XPathNavigator CreateNavigator(Stream stream)
        {
            // Loads the whole stream into a read-only XPath document before any query runs.
            XPathDocument doc = new XPathDocument(stream);

            return doc.CreateNavigator();
        }

        private void CreateDomains()
        {
            List<EventLogDomain> domains = new List<EventLogDomain>();

            // Domains follow category order, each getting URL root + "/" + id.
            foreach (EventLogCategoryInternal c in _categories)
            {
                EventLogDomain d = new EventLogDomain(
                     ControllerInternal,
                     c.Id,
                     _url);
                domains.Add(d);
            }

            // Publishes the list only if no other caller set one first; otherwise this new list is
            // dropped.
            Interlocked.CompareExchange(ref _domains, domains, null);
        }

        private FileInfo DownloadToTemp(string path)
        {
            // A cache hit skips the controller transfer; a miss downloads to a temp file and
            // stores it under the same path for later calls.
            FileInfo file = ControllerInternal.DownloadCache.GetToTemp(path);

            if (file == null)
            {
                file = ControllerInternal.FileSystem.DownloadToTemp(path);
                ControllerInternal.DownloadCache.Add(path, file);
            }

            return file;
        }

        /*

        used by UpdateMessages

        */
        private void UpdateInternalQueue(EventLogDomain domain, List<EventLogMessage> messages)
        {
            // Remove old messages
            RemoveOldMessages(domain.Queue, messages);

            // Update the queue with new messages
            EnqueueNewMessages(domain, messages, null);
        }

        /// <summary>
        /// Drops queue entries whose sequence number is missing from messages. BinarySearch
        /// requires messages sorted ascending by sequence number; e.g. messages {5,7,9} and queue
        /// {10,7} remove 10. Removal is collected first because the linked list cannot change while
        /// it is enumerated.
        /// </summary>
        private void RemoveOldMessages(MessageQueue queue, List<EventLogMessage> messages)
        {
            EventLogMessage search = new EventLogMessage();
            Stack<EventLogMessageInternal> toBeRemoved = new Stack<EventLogMessageInternal>();

            foreach (EventLogMessageInternal message in queue)
            {
                search.SequenceNumber = message.SequenceNumber;

                if (messages.BinarySearch(search, _messageComparer) < 0)
                {
                    toBeRemoved.Push(message);
                }
            }

            queue.RemoveRange(toBeRemoved);
        }

        private void EnqueueNewMessages(EventLogDomain domain,
                                        List<EventLogMessage> messages,
                                        Stack<EventLogMessageInternal> @new)
        {
            // exists[i] marks messages[i] as already queued, found by binary search, so messages
            // must be sorted ascending by sequence number.
            bool[] exists = new bool[messages.Count];
            EventLogMessage search = new EventLogMessage();

            foreach (EventLogMessageInternal message in domain.Queue)
            {
                search.SequenceNumber = message.SequenceNumber;

                int loc = messages.BinarySearch(search, _messageComparer);

                if (loc >= 0)
                {
                    exists[loc] = true;
                }
            }

            // Unqueued messages are enqueued in list order, and Enqueue adds at the front, so the
            // highest sequence number becomes the head. E.g. messages {5,6,7} with 5 queued adds 6
            // then 7, leaving 7 first and 7 on top of @new.
            for (int i = 0; i < exists.Length; i++)
            {
                if (!exists[i])
                {
                    EventLogMessageInternal im = new EventLogMessageInternal(this, messages[i]);
                    domain.Queue.Enqueue(im);

                    // @new is null when only the queue is being synced.
                    if (@new != null)
                    {
                        @new.Push(im);
                    }
                }
            }
        }

        /*
        used by UpdateMessages
        */
        private Stack<EventLogMessageInternal> FindNewMessages(EventLogDomain domain,
                                                               LinkedList<DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage> list)
        {
            Stack<EventLogMessageInternal> newMessages =
                new Stack<EventLogMessageInternal>(list.Count);

            // Walks the queue newest first and collects entries the caller's list lacks, so the
            // resulting stack pops the oldest of them first.
            foreach (EventLogMessageInternal message in domain.Queue)
            {
                if (!MessageExists(list, message))
                {
                    newMessages.Push(message);
                }
            }

            return newMessages;
        }

        private EventLogAdapter GetAdapter(int domainId)
        {
            return GetDomain(domainId).GetAdapter();
        }

        /*
        used by UpdateMessages
        */
        private EventLogDomain GetDomain(int domainId)
        {
            // Linear search by id over the built domain list; no match throws ArgumentException
            // with an empty message.
            EventLogDomain ret = _domains.Find(
                 delegate(EventLogDomain domain)
                 {
                     return domain.Id == domainId;
                 });

            if (ret == null)
            {
                throw new ArgumentException(string.Empty, "domainId");
            }

            return ret;
        }

        /*
            to be used by GetCategories

            returns "path/language/culture_name/Controller/Elog/elog_domains.xml" for current controller
        */

        private string GetElogDomainPath()
        {
            // Language segment comes from the controller culture's two-letter code, e.g. "en".
            return
                ControllerInternal.Environment.Release +
                @"/language/" +
                ControllerInternal.CultureInfo.TwoLetterISOLanguageName +
                @"/Controller/Elog/elog_domains.xml";
        }

        /*
            to be used by GetCategories

            returns "path/elogtext_registry.xml" for current controller
        */

        private string GetElogRegistryPath()
        {
            return ControllerInternal.Environment.Internal + @"/elogtext_registry.xml";
        }

        /// <summary>
        /// Called by LoadCategories and GetDescriptors
        /// </summary>
        /// <returns></returns>
        private EventLogRegistry GetRegistry()
        {
            // Downloaded and parsed once, then cached until ClearCachedData; concurrent first
            // calls may both parse, but only the first result is kept.
            if (_registry == null)
            {
                string path = GetElogRegistryPath();

                using (TemporaryFile tempFile = new TemporaryFile(DownloadToTemp(path)))
                {
                    EventLogRegistry reg = null;
                    using (FileStream fileStream = tempFile.File.OpenRead())
                    {
                        // The controller culture supplies the language segment of every path the
                        // registry builds.
                        reg = EventLogRegistry.Parse(ControllerInternal.CultureInfo, fileStream);
                    }
                    Interlocked.CompareExchange(ref _registry, reg, null);
                }
            }

            return _registry;
        }

        private void LoadCategories()
        {
            // Static categories come from the language-specific domain file, and dynamic ones from
            // each domain source the registry lists.
            List<EventLogCategoryInternal> staticCategories = GetStaticCategories();
            EventLogRegistry reg = GetRegistry();
            List<EventLogCategoryInternal> dynCategories = GetDynamicCategories(reg);

            // If two callers load at once, only the first merged list is published.
            Interlocked.CompareExchange(ref _categories, MergeCategories(staticCategories, dynCategories), null);
        }

        private static List<EventLogCategoryInternal> MergeCategories(
            List<EventLogCategoryInternal> @static,
            List<EventLogCategoryInternal> @dynamic)
        {
            // Static entries win: a dynamic category whose id is already present is skipped. E.g.
            // static {1,2} and dynamic {2,5} yield {1,2,5}. Added entries join the static list, so
            // a repeated dynamic id is skipped too; the static list is modified and returned.
            for (int d = 0; d < @dynamic.Count; d++)
            {
                EventLogCategoryInternal tmp = @dynamic[d];
                for (int s = 0; s < @static.Count; s++)
                {
                    if (@static[s].Id == tmp.Id)
                    {
                        tmp = null;
                        break;
                    }
                }

                if (tmp != null)
                {
                    @static.Add(tmp);
                }
            }

            return @static;
        }


        private List<EventLogCategoryInternal> GetDynamicCategories(EventLogRegistry reg)
        {
            List<EventLogCategoryInternal> dynCategories = new List<EventLogCategoryInternal>();

            // Each source is downloaded and parsed on its own, and the results are concatenated in
            // registry order.
            foreach (String path in reg.GetDomainSources())
            {
                dynCategories.AddRange(this.DownloadAndParseCategories(path));
            }

            return dynCategories;
        }

        private List<EventLogCategoryInternal> GetStaticCategories()
        {
            string path = GetElogDomainPath();
            return this.DownloadAndParseCategories(path);
        }

        private List<EventLogCategoryInternal> DownloadAndParseCategories(string path)
        {
            using (TemporaryFile tempFile = new TemporaryFile(DownloadToTemp(path)))
            {
                using (FileStream fileStream = tempFile.File.OpenRead())
                {
                    return ParseCategories(fileStream);
                }
            }
        }

        /*
        used by UpdateMessages.
        */
        private bool MessageExists(IEnumerator<EventLogMessageInternal> queue,
                                   DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage externalMessage)
        {
            // Scans from the enumerator's current position, assuming the queue is ordered highest
            // sequence first: once an entry below seq appears, no later one can match. E.g. seq 7
            // against 9, 8, 6 returns false at 6. The caller resets the enumerator after each
            // call.
            int seq = externalMessage.SequenceNumber;

            while (queue.MoveNext())
            {
                int cur = queue.Current.SequenceNumber;

                if (seq > cur)
                {
                    return false;
                }
                if (cur == seq)
                {
                    return true;
                }
            }

            return false;
        }

        /*
        used by UpdateMessages
        */
        private bool MessageExists(LinkedList<DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage> list,
                                   EventLogMessageInternal message)
        {
            // Assumes the list is ordered highest sequence first, like the queue; e.g. seq 4
            // against 8, 5, 3 stops at 3 and returns false.
            int seq = message.SequenceNumber;

            foreach (DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage o in list)
            {
                int cur = o.SequenceNumber;

                if (seq > cur)
                {
                    return false;
                }
                if (seq == cur)
                {
                    return true;
                }
            }

            return false;
        }

        private EventLogDescriptor Parse(string path, int domainId, int messageNumber)
        {
            using (TemporaryFile tempFile = new TemporaryFile(DownloadToTemp(path)))
            {
                using (Stream fileStream = tempFile.File.OpenRead())
                {
                    return EventLogDescriptor.Parse(fileStream, domainId, messageNumber);
                }
            }
        }

        private List<EventLogCategoryInternal> ParseCategories(Stream xmlStream)
        {
            XPathNavigator navigator = CreateNavigator(xmlStream);
            // Selects every domain element directly under the root elog_domains element.
            XPathExpression expr = CompileForCategories(navigator, "/elog:elog_domains/elog:domain");
            XPathNodeIterator iter = navigator.Select(expr);
            List<EventLogCategoryInternal> categories = new List<EventLogCategoryInternal>();

            while (iter.MoveNext())
            {
                XPathNavigator cur = iter.Current;
                // The element's text content is used both as name and as second name argument.
                string text = cur.Value;

                // Whatever the first attribute is called, its value is read as the numeric id;
                // ValueAsInt throws if it is not an integer.
                cur.MoveToFirstAttribute();

                EventLogCategoryInternal category = new EventLogCategoryInternal(
                     cur.ValueAsInt,
                     text,
                     text,
                     this);

                categories.Add(category);
            }
            return categories;
        }

        private Stack<EventLogMessageInternal> RefreshInternalLog(int domainId)
        {
            // Builds categories and domains on first use.
            if (_domains == null)
            {
                GetCategories();
            }

            EventLogDomain domain = GetDomain(domainId);
            // Requests messages starting at the newest queued sequence number (0 for an empty
            // queue), -1 meaning no limit; EnqueueNewMessages then skips any that are already
            // queued.
            List<EventLogMessage> messages =
                domain.GetAdapter().GetMessages(domain.Queue.CurrentSequenceNo, -1);
            Stack<EventLogMessageInternal> @new = new Stack<EventLogMessageInternal>();

            EnqueueNewMessages(domain, messages, @new);

            return @new;
        }

        /*
            used by UpdateMessages
        */
        private void RemoveOldMessages(EventLogDomain domain, LinkedList<DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage> list)
        {
            Stack<LinkedListNode<DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage>> toRemove =
                new Stack<LinkedListNode<DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage>>();

            // One enumerator over the queue is reused for every list node and reset after each
            // search.
            IEnumerator<EventLogMessageInternal> cmp = domain.Queue.GetEnumerator();

            // NodeEnumerator yields LinkedListNode values, so mismatches can be removed by node
            // after the walk instead of during it.
            foreach (LinkedListNode<DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage> cur
                 in new DRAVEVIO.Robotics.Controllers.NodeEnumerator<DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage>(list))
            {
                if (!MessageExists(cmp, cur.Value))
                {
                    toRemove.Push(cur);
                }

                cmp.Reset();
            }

            while (toRemove.Count > 0)
            {
                list.Remove(toRemove.Pop());
            }
        }

        private void UpdateInternalLog(int domainId)
        {
            if (_domains == null)
            {
                GetCategories();
            }

            EventLogDomain domain = GetDomain(domainId);
            // Full reload from sequence 0; the queue is then pruned of vanished entries and topped
            // up with new ones.
            List<EventLogMessage> messages = domain.GetAdapter().GetMessages(0, -1);

            UpdateInternalQueue(domain, messages);
        }

        /*
        used by UpdateMessages
        */
        private Stack<EventLogMessageInternal> UpdateList(int domainId, LinkedList<DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage> list)
        {
            EventLogDomain domain = GetDomain(domainId);
            Stack<EventLogMessageInternal> @new = FindNewMessages(domain, list);

            RemoveOldMessages(domain, list);

            return @new;
        }

        #endregion

        #region Classes


        private class AdaptMessageComparer : IComparer<EventLogMessage>
        {
            #region IComparer<EventLogMessage> Members

            public int Compare(EventLogMessage x, EventLogMessage y)
            {
                // Orders by sequence number alone, which is what the binary searches over adapter
                // message lists rely on.
                return x.SequenceNumber.CompareTo(y.SequenceNumber);
            }

            #endregion
        }

        /// <summary>
        /// One category's id, its URL (root + "/" + id) and its cached messages; the adapter is
        /// made on first use and disposed with the domain.
        /// </summary>
        private class EventLogDomain : IDisposable
        {
            private readonly MessageQueue _queue = new MessageQueue();

            private int _id;
            private DRAVEVIO.Robotics.Url _url;
            private EventLogAdapter _adapter;
            private ControllerInternal _ctrl;

            public EventLogDomain(ControllerInternal ctrl,
                                  int id,
                                  DRAVEVIO.Robotics.Url eventLogUrl)
            {
                _ctrl = ctrl;
                _id = id;
                _url = DRAVEVIO.Robotics.Url.Append(eventLogUrl, "/" + id.ToString());
            }

            public int Id
            {
                get
                {
                    return _id;
                }
            }

            public MessageQueue Queue
            {
                get
                {
                    return _queue;
                }
            }

            public EventLogAdapter GetAdapter()
            {
                // Same double-checked pattern as the root adapter: the first published adapter is
                // kept and a losing copy is disposed.
                if (_adapter == null)
                {
                    EventLogAdapter adapter = new EventLogAdapter(_ctrl, _url);
                    if (Interlocked.CompareExchange(ref _adapter, adapter, null) != null)
                    {
                        adapter.Dispose();
                    }
                }

                return _adapter;
            }

            public void Dispose()
            {
                if (_adapter != null)
                {
                    _adapter.Dispose();
                }
            }
        }

        /// <summary>
        /// Linked list that Enqueue keeps newest first, capped at MaxQueue. A cursor allows a
        /// backward search from the oldest end, and Enqueue throws while that search is open.
        /// </summary>
        private class MessageQueue :
            IEnumerable<EventLogMessageInternal>
        {
            private readonly LinkedList<EventLogMessageInternal> _q =
                new LinkedList<EventLogMessageInternal>();

            private LinkedListNode<EventLogMessageInternal> _cursor;

            public bool IsEmpty
            {
                get
                {
                    return _q.Count == 0;
                }
            }

            /// <summary>
            /// Sequence number of the head entry, the most recently enqueued one; 0 for an empty
            /// queue.
            /// </summary>
            public int CurrentSequenceNo
            {
                get
                {
                    if (IsEmpty)
                    {
                        return 0;
                    }

                    return _q.First.Value.SequenceNumber;
                }
            }

            /// <summary>
            /// Starts at the oldest end; a second call before EndSearch throws
            /// InvalidOperationException.
            /// </summary>
            public void BeginReverseSearch()
            {
                if (_cursor != null)
                {
                    throw new InvalidOperationException();
                }

                _cursor = _q.Last;
            }

            public void Clear()
            {
                _q.Clear();
            }

            public void Enqueue(EventLogMessageInternal message)
            {
                if (_cursor != null)
                {
                    throw new InvalidOperationException();
                }

                _q.AddFirst(message);

                // Past the cap the tail, i.e. the oldest entry, is dropped.
                if (_q.Count > MaxQueue)
                {
                    _q.RemoveLast();
                }
            }

            public void EndSearch()
            {
                _cursor = null;
            }

            /// <summary>
            /// Domain id 0 matches every message, so Remove(0) empties the queue.
            /// </summary>
            public void Remove(int domainId)
            {
                Stack<EventLogMessageInternal> toRemove =
                    new Stack<EventLogMessageInternal>();

                foreach (EventLogMessageInternal msg in _q)
                {
                    if ((msg.DomainId == domainId) || (domainId == 0))
                    {
                        // When Found, put this in list
                        toRemove.Push(msg);
                    }
                }

                // Remove the stuff
                RemoveRange(toRemove);
            }

            public void RemoveRange(IEnumerable<EventLogMessageInternal> messages)
            {
                foreach (EventLogMessageInternal msg in messages)
                {
                    _q.Remove(msg);
                }
            }

            /// <summary>
            /// Walks from the cursor toward the head and leaves the cursor on a match, so the next
            /// call resumes there; past the head it returns null and the cursor is null.
            /// </summary>
            public EventLogMessageInternal Search(int number)
            {
                while (_cursor != null)
                {
                    if (_cursor.Value.SequenceNumber == number)
                    {
                        return _cursor.Value;
                    }
                    _cursor = _cursor.Previous;
                }

                return null;
            }

            /// <summary>
            /// Rebuilds the queue from subset; AddFirst reverses its order, so subset's last item
            /// becomes the head.
            /// </summary>
            public void Trim(IEnumerable<EventLogMessageInternal> subset)
            {
                _q.Clear();

                foreach (EventLogMessageInternal message in subset)
                {
                    _q.AddFirst(message);
                }
            }

            #region IEnumerable<EventLogMessageInternal> Members

            public IEnumerator<EventLogMessageInternal> GetEnumerator()
            {
                return _q.GetEnumerator();
            }

            #endregion

            #region IEnumerable Members

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return _q.GetEnumerator();
            }

            #endregion
        }

        #endregion
    }
}
