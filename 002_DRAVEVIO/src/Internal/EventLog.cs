/*
 * Keeps a local model of a controller's event log. It loads category definitions from XML files on
 * the controller and builds one Domain per category, each with a lazily created log adapter and a
 * bounded message queue. It then reconciles those queues with the controller's messages and with
 * caller-owned lists. Clear, GetCategories, GetDescriptors and UpdateMessages do their work inside
 * the SmartLock. Categories must be loaded before any domain can be looked up. A disconnect or
 * Dispose discards categories, registry, domains and downloaded files, so all of them are rebuilt
 * from the controller on next use.
 */
namespace Internal
{
    using Adapters;
    using DRAVEVIO.Robotics.Controllers;
    using DRAVEVIO.Robotics.Controllers.EventLogDomain;
    using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using System.Xml;
    using System.Xml.XPath;
    using EventId = Adapters.EventId;
    using Url = DRAVEVIO.Robotics.Url;

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class EventLog : ControllerBoundObject
    {
        /// <summary>
        /// The log root is the controller URL plus "/EVENTLOGS" and the common log is that root
        /// plus "/0"; each queue keeps at most MaxQueue (1024) messages.
        /// </summary>
        private const string CommonLog = "/0";
        private const string EventLogs = "/EVENTLOGS";
        private const int MaxQueue = 1024;

        private Url _commonLogUrl;
        private Url _url;

        /// <summary>
        /// Holds the state for one category. Its URL is the event log URL plus "/" and the id, so
        /// id 3 gives ".../EVENTLOGS/3".
        /// </summary>
        private class Domain:IDisposable
        {
            int _id;
            Url _url;
            Adapters.EventLog _adapter;
            MessageQueue _queue = new MessageQueue();

            public Domain(int id, Url eventLogUrl)
            {
                _id = id;
                _url = Url.Append(eventLogUrl, "/" + id.ToString());
            }
            public int Id { get { return _id; } }
            public MessageQueue Queue { get { return _queue; } }

            public Adapters.EventLog GetAdapter()
            {
                // Created on first use. If two threads race, CompareExchange keeps whichever
                // adapter was stored first and the other thread disposes its own copy, so a domain
                // keeps a single adapter.
                if (_adapter == null)
                {
                    Adapters.EventLog adapter
                        = new Adapters.EventLog(_url);
                    if (Interlocked.CompareExchange(ref _adapter, adapter, null) != null)
                    {
                        adapter.Dispose();
                    }
                }
                return _adapter;
            }

            public void Dispose()
            {
                // The adapter may never have been created, in which case disposing the domain does
                // nothing.
                if (null != _adapter)
                {
                    _adapter.Dispose();
                }
            }
        }

        /// <summary>
        /// These stay null until GetCategories loads them; ClearCachedData resets the lists and the
        /// registry to null so they are rebuilt on demand.
        /// </summary>
        List<EventLogCategory> _categories;
        List<Domain> _domains;
        EventLogRegistry _registry;
        SmartLock _lock;

        public EventLog(ControllerInternal ctrl)
            : base(ctrl)
        {
            _lock = new SmartLock((string)ctrl.Url);
        }

        public Url CommonLogUrl { get { return _commonLogUrl; } }
        public Url Url { get { return _url; } }

        public void Clear()
        {
            _lock.Lock(delegate()
            {
                // Loading categories first ensures the domain list exists. All logs are then
                // cleared through domain 0's adapter, and GetDomain throws ArgumentException if no
                // category has id 0.
                if (null == _categories)
                {
                    GetCategories();
                }
                Adapters.EventLog adapter = GetAdapter(0);
                adapter.ClearAll();
            });
        }

        public void Clear(int id)
        {
            _lock.Lock(delegate()
            {
                // Clears the remote log first and then the local queue, so the local copy matches
                // the emptied log.
                Domain domain = GetDomain(id);
                Adapters.EventLog adapter = domain.GetAdapter();
                adapter.Clear();
                domain.Queue.Clear();
            });
        }

        public override void Dispose()
        {
            base.Dispose();
            ClearCachedData();
        }

        public List<EventLogCategory> GetCategories()
        {
            _lock.Lock(delegate()
            {
                // Loads once; later calls return the same list until a disconnect or Dispose
                // clears it. Domains are then built from the categories, giving one domain per
                // category id.
                if (null == _categories)
                {
                    LoadCategories();
                    CreateDomains();
                }
            });
            return _categories;
        }

        public EventLogDescriptor GetDescriptors(int domainId, int messageNumber)
        {
            EventLogDescriptor descriptor = null;
            _lock.Lock(delegate()
            {
                // The registry maps a domain and message number to the path of the file that
                // describes the message; that file is downloaded once and kept in _cachedFiles.
                EventLogRegistry reg = GetRegistry();
                string path = reg.GetTextPath(domainId, messageNumber);
                descriptor = Parse(path, domainId, messageNumber);
            });
            return descriptor;
        }

        public override void Init()
        {
            // Example: for a controller URL U, _url is U + "/EVENTLOGS" and the common log URL is
            // U + "/EVENTLOGS/0".
            _url = Controller.Url + EventLog.EventLogs;
            _commonLogUrl = _url + EventLog.CommonLog;
        }

        public Stack<EventLogMessage> UpdateMessages(int category,
            LinkedList<DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage> dest)
        {
            Stack<EventLogMessage> local = null;
            // Takes the same lock through SmartLock.Lock as the other members that touch the
            // domain queues.
            _lock.Lock(delegate()
            {
                // With a caller list, the full remote log (from sequence 0) is reconciled and the
                // list is diffed against the queue. Without one, only messages from the newest
                // queued number on are fetched, and the ones newly queued are returned.
                if (null != dest)
                {
                    UpdateInternalLog(category);
                    local = UpdateList(category, dest);
                }
                else
                {
                    local = RefreshInternalLog(category);
                }
            });
            return local;
        }

        public override void HandleConnectionChanged(bool connected)
        {
            base.HandleConnectionChanged(connected);
            if (!connected)
            {
                ClearCachedData();
            }
        }

        private System.Xml.XPath.XPathExpression CompileForCategories
            (XPathNavigator navigator, string expression)
        {
            // The "elog" prefix must be bound to the document's namespace, or the prefixed XPath
            // steps would match no elements.
            XPathExpression exp = navigator.Compile(expression);
            XmlNamespaceManager mgr = new XmlNamespaceManager(new NameTable());
            mgr.AddNamespace("elog", "urn:dravevio-robotics-elog-domains");
            exp.SetContext(mgr);
            return exp;
        }

        private Dictionary<string, FileInfo> _cachedFiles =
            new Dictionary<string, FileInfo>();

        private void ClearCachedData()
        {
            // Deleting the downloaded description files is best effort: a file that cannot be
            // removed is still dropped from the table. Disposing the domains also disposes any
            // adapters they created.
            lock (_lock)
            {
                foreach (FileInfo file in _cachedFiles.Values)
                {
                    try
                    {
                        file.Delete();
                    }
                    catch
                    {
                        // ignore errors here
                    }
                }
                _cachedFiles.Clear();

                _categories = null;
                _registry = null;
                if (null != _domains)
                {
                    _domains.ForEach(delegate(Domain d)
                    {
                        d.Dispose();
                    });
                    _domains.Clear();
                    _domains = null;
                }
            }
        }

        /// <summary>
        /// Create XPathFavigator from stream.
        /// </summary>
        /// <param name="stream">Input stream.</param>
        /// <returns>Navigator.</returns>
        private XPathNavigator CreateNavigator(Stream stream)
        {
            // DTDs are parsed, but the resolver is null, so external resources named in the
            // document are not fetched.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.XmlResolver = null;
            XPathDocument doc = new XPathDocument(XmlReader.Create(stream, settings));
            return doc.CreateNavigator();
        }

        private void CreateDomains()
        {
            List<Domain> domains = new List<Domain>();
            foreach (EventLogCategory category in _categories)
            {
                Domain d = new Domain(category.Id, _url);
                domains.Add(d);
            }
            // Publishes the list only if none exists yet; if another call got there first, this
            // list is discarded.
            Interlocked.CompareExchange(ref _domains, domains, null);
        }

        /// <summary>
        /// Download and cache.
        /// </summary>
        /// <param name="path">File path.</param>
        /// <returns>FileInfo.</returns>
        /// <remarks>Caching is temporary, using the path as
        /// the id since it is already unique.</remarks>
        private FileInfo Download(string path)
        {
            // The controller-wide cache is tried first. On a miss the file is downloaded to a temp
            // location and added to that cache under its path.
            FileInfo file = Controller.Cache.GetToTemp(path);
            if (null == file)
            {
                file = Controller.FileSystem.DownloadToTemp(path);
                Controller.Cache.Add(path, file);
            }
            return file;
        }

        private void UpdateInternalQueue(Domain domain, List<Adapters.EventLogMessage> messages)
        {
            // Precondition: messages must be sorted by ascending sequence number, because both
            // steps use BinarySearch with _messageComparer.
            RemoveOldMessages(domain.Queue, messages);
            EnqueueNewMessages(domain, messages, null);
        }

        private void RemoveOldMessages(MessageQueue queue, List<Adapters.EventLogMessage> messages)
        {
            // One probe object is reused for every lookup, since the comparer looks only at its
            // sequence number. Removals are gathered first because a LinkedList cannot change
            // while it is enumerated.
            Adapters.EventLogMessage message = new Adapters.EventLogMessage();
            Stack<Internal.EventLogMessage> removed = new Stack<Internal.EventLogMessage>();
            foreach (Internal.EventLogMessage existing in queue)
            {
                message.SequenceNumber = existing.SequenceNumber;
                bool old = messages.BinarySearch(message, _messageComparer) < 0;
                if (old)
                {
                    removed.Push(existing);
                }
            }
            queue.RemoveRange(removed);
        }

        private void EnqueueNewMessages(Domain domain, List<Adapters.EventLogMessage> messages,
            Stack<EventLogMessage> @new)
        {
            // existing[i] is set when messages[i] is already queued. Example: the queue holds 5
            // and 4 and messages are 4,5,6,7. Indexes 0 and 1 are marked, so 6 and then 7 are
            // enqueued. The queue then reads 7,6,5,4 from its front, and the @new stack pops 7
            // first.
            bool[] existing = new bool[messages.Count];
            Adapters.EventLogMessage message = new Adapters.EventLogMessage();
            foreach (EventLogMessage queued in domain.Queue)
            {
                message.SequenceNumber = queued.SequenceNumber;
                int index = messages.BinarySearch(message, _messageComparer);
                if (index >= 0)
                {
                    existing[index] = true;
                }
            }
            for (int i = 0; i < existing.Length; i++)
            {
                if (!existing[i])
                {
                    Internal.EventLogMessage external
                        = new Internal.EventLogMessage(this, messages[i]);
                    domain.Queue.Enqueue(external);
                    if (null != @new)
                    {
                        @new.Push(external);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up each incoming message with the queue's reverse cursor and stops at the first
        /// one not found, returning the found prefix. The cursor only moves from the oldest entry
        /// toward the newest, so messages must be in ascending sequence order for all of them to be
        /// found.
        /// </summary>
        List<EventLogMessage> SearchQueueForExisting(
            Domain domain, List<Adapters.EventLogMessage> messages)
        {
            List<EventLogMessage> existing =
                new List<EventLogMessage>();
            for (int i = 0; i < messages.Count; i++)
            {
                EventLogMessage found =
                    domain.Queue.Search(messages[i].SequenceNumber);
                if (null == found)
                {
                    break;
                }
                existing.Add(found);
            }
            return existing;
        }

        int RelinkInternalQueue(Domain domain, List<Adapters.EventLogMessage> messages)
        {
            int count = 0;
            // BeginReverseSearch throws while a search is open, and so does Enqueue. EndSearch
            // therefore runs in finally, resetting the cursor even when the search fails.
            try
            {
                domain.Queue.BeginReverseSearch();
                List<EventLogMessage> existing =
                    SearchQueueForExisting(domain, messages);
                // The queue is rebuilt from the found messages only, and the returned count is how
                // many were kept.
                domain.Queue.Trim(existing);
                count = existing.Count;
            }
            finally
            {
                domain.Queue.EndSearch();
            }
            return count;
        }

        private static Internal.EventLogMessage FindMessage(
            Internal.EventLogMessage start, int sequenceNo)
        {
            // Follows Previous links from start and returns the first message with the given
            // sequence number, or null when the chain ends without one.
            Internal.EventLogMessage message = null;
            for (Internal.EventLogMessage cursor = start;
                null != cursor; cursor = cursor.Previous)
            {
                if (cursor.SequenceNumber == sequenceNo)
                {
                    message = cursor;
                    break;
                }
            }
            return message;
        }

        private Stack<Internal.EventLogMessage> FindNewMessages(Domain domain,
            LinkedList<DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage> list)
        {
            // The queue runs newest to oldest, so the last message pushed is the oldest new one;
            // popping yields the new messages in ascending sequence order.
            Stack<Internal.EventLogMessage> messages =
                new Stack<Internal.EventLogMessage>(list.Count);
            foreach (Internal.EventLogMessage message in domain.Queue)
            {
                if (!MessageExists(list, message))
                {
                    messages.Push(message);
                }
            }
            return messages;
        }

        private Adapters.EventLog GetAdapter(int domainId)
        {
            return GetDomain(domainId).GetAdapter();
        }

        private Domain GetDomain(int domainId)
        {
            // A linear search by id; an id with no category raises ArgumentException, and _domains
            // must already be built.
            Domain d = _domains.Find(delegate(Domain domain)
                { return domain.Id == domainId; });
            if (null == d)
            {
                throw new ArgumentException(
                    string.Empty, "domainId");
            }
            return d;
        }

        private string GetElogDomainPath()
        {
            // Example: for a culture whose two-letter name is "en", the path is Release +
            // "/language/en/Controller/Elog/elog_domains.xml".
            string path = this.Controller.Environment.Release
                + "/language/" + this.Controller.CultureInfo.TwoLetterISOLanguageName
                + "/Controller/Elog/elog_domains.xml";
            return path;
        }

        private string GetElogRegistryPath()
        {
            string path = this.Controller.Environment.Internal
                + "/elogtext_registry.xml";
            return path;
        }

        private EventLogRegistry GetRegistry()
        {
            if (null == _registry)
            {
                // The registry is parsed from a downloaded temp copy, which is deleted afterwards
                // even if parsing fails; a failed delete is only traced.
                string regPath = GetElogRegistryPath();
                FileInfo file = Download(regPath);
                try
                {
                    EventLogRegistry registry = null;
                    using (FileStream stream = file.OpenRead())
                    {
                        registry = EventLogRegistry.Parse(Controller.CultureInfo, stream);
                    }
                    // If another call already stored a registry, that one is kept and this parse
                    // is dropped.
                    Interlocked.CompareExchange(ref _registry, registry, null);
                }
                finally
                {
                    TryDeleteFile(file);
                }
            }
            return _registry;
        }

        private void LoadCategories()
        {
            // Static categories come from the language domain file, and dynamic ones come from
            // each source listed in the registry.
            List<EventLogCategory> staticCategories = GetStaticCategories();
            EventLogRegistry registry = GetRegistry();
            List<EventLogCategory> dynamicCategories = GetDynamicCategories(registry);
            Interlocked.CompareExchange(ref _categories,
                MergeCategories(staticCategories, dynamicCategories), null);
        }

        private static List<EventLogCategory> MergeCategories(List<EventLogCategory> @static, List<EventLogCategory> @dynamic)
        {
            // Appends each dynamic category whose Id is not yet in the static list, changing and
            // returning that list, so ids never repeat. Example: static ids 0,1 with dynamic ids
            // 1,20,20 give 0,1,20, because the second 20 matches the one just appended.
            for (int i = 0; i < @dynamic.Count; i++)
            {
                EventLogCategory newCategory = @dynamic[i];
                for (int j = 0; j < @static.Count; j++)
                {
                    EventLogCategory currentCategory = @static[j];
                    if (currentCategory.Id == newCategory.Id)
                    {
                        newCategory = null;
                        break;
                    }
                }
                if (null != newCategory)
                {
                    @static.Add(newCategory);
                }
            }
            return @static;
        }

        private List<EventLogCategory> GetDynamicCategories(EventLogRegistry reg)
        {
            List<EventLogCategory> list = new List<EventLogCategory>();
            foreach (string source in reg.GetDomainSources())
            {
                list.AddRange(DownloadAndParseCategories(source));
            }
            return list;
        }

        private List<EventLogCategory> GetStaticCategories()
        {
            var domainPath = GetElogDomainPath();
            return DownloadAndParseCategories(domainPath);
        }

        private List<EventLogCategory> DownloadAndParseCategories
            (string path)
        {
            FileInfo file = Download(path);
            try
            {
                List<EventLogCategory> list = null;
                using (FileStream stream = file.OpenRead())
                {
                    list = ParseCategories(stream);
                }
                return list;
            }
            finally
            {
                // The temp copy is deleted here as well, but unlike TryDeleteFile a failing delete
                // is not caught.
                file.Delete();
            }
        }

        bool MessageExists(IEnumerator<EventLogMessage> queue,
            DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage externalMessage)
        {
            // Walks the queue enumerator from its current position. Queue entries run from highest
            // to lowest sequence number, so meeting a smaller candidate means the target cannot
            // appear later. Example: target 7 against 9,8,6 returns false at 6.
            int target = externalMessage.SequenceNumber;
            while (queue.MoveNext())
            {
                EventLogMessage current = queue.Current;
                int candidate = current.SequenceNumber;
                if (target > candidate)
                {
                    // target higher than the candidate, so message does not exist
                    return false;
                }
                if (candidate == target)
                {
                    return true;
                }
            }
            return false;
        }

        bool MessageExists(LinkedList<DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage> list,
            EventLogMessage message)
        {
            // Uses the same early exit against the caller's list, which must therefore also be in
            // descending sequence order.
            int target = message.SequenceNumber;

            foreach (DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage candidate in list)
            {
                int sequenceNumber = candidate.SequenceNumber;
 
                if (target > sequenceNumber)
                {
                    // target higher than the candidate, so message does not exist
                    return false;
                }
                if (target == sequenceNumber)
                {
                    return true;
                }
            }

            return false;
        }

        private Stream OpenFile(string path)
        {
            FileInfo file = null;
            // Description files stay downloaded until ClearCachedData deletes them, so repeated
            // descriptor lookups reuse one temp file. Each call opens a new read stream, which the
            // caller disposes.
            if (!_cachedFiles.ContainsKey(path))
            {
                file = Download(path);
                _cachedFiles.Add(path, file);
            }
            else
            {
                file = _cachedFiles[path];
            }
            return file.OpenRead();
        }

        /// <summary>
        /// Parse a event log message file.
        /// </summary>
        /// <param name="path">Path of file.</param>
        /// <param name="domainId">Message domain id.</param>
        /// <param name="messageNumber">Message number.</param>
        /// <returns>Message descriptor.</returns>
        private EventLogDescriptor Parse(string path, int domainId, int messageNumber)
        {
            using (Stream stream = OpenFile(path))
            {
                EventLogDescriptor document =
                    EventLogDescriptor.Parse(stream, domainId, messageNumber);
                return document;
            }
        }

        /// <summary>
        /// Parse category XML.
        /// </summary>
        /// <param name="xmlStream">Stream containing XML.</param>
        private List<EventLogCategory> ParseCategories(Stream xmlStream)
        {
            XPathNavigator navigator = CreateNavigator(xmlStream);
            XPathExpression expression = CompileForCategories(
                navigator, "/elog:elog_domains/elog:domain");
            XPathNodeIterator iterator = navigator.Select(expression);
            List<EventLogCategory> categories = new List<EventLogCategory>();
            // Each matched domain element yields one category: its text content serves as both
            // names, and its first attribute, read as an integer, becomes the id.
            while (iterator.MoveNext())
            {
                XPathNavigator node = iterator.Current;
                string name = node.Value;
                node.MoveToFirstAttribute();
                int number = node.ValueAsInt;
                EventLogCategory category = new EventLogCategory(number, name, name, this);
                categories.Add(category);
            }
            return categories;
        }

        /// <summary>
        /// Retrieve new messages from the remote event log,
        /// update the internal log, and return the messages as 
        /// a flat list.
        /// </summary>
        /// <param name="domainId">Domain id.</param>
        /// <returns>New list in a flat list.</returns>
        private Stack<EventLogMessage> RefreshInternalLog(int domainId)
        {
            if (null == _domains)
            {
                GetCategories();
            }
            Domain domain = GetDomain(domainId);
            Adapters.EventLog adapter = domain.GetAdapter();
            // Fetching starts at the newest queued number (0 when the queue is empty).
            // EnqueueNewMessages skips messages already queued, so a repeated boundary message is
            // not added twice.
            List<Adapters.EventLogMessage> messages =
                adapter.GetMessages(domain.Queue.CurrentSequenceNo);
            Stack<EventLogMessage> @new = new Stack<EventLogMessage>();
            EnqueueNewMessages(domain, messages, @new);
            return @new;
        }

        private void RemoveOldMessages(Domain domain,
            LinkedList<DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage> list)
        {
            // Collects the nodes of the caller's list that match no queued message, then removes
            // them after the loop, since the list cannot change while it is enumerated. The queue
            // enumerator is reset before each node so every search starts again at the newest
            // queued message.
            Stack<LinkedListNode<DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage>> oldMessages =
                new Stack<LinkedListNode<DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage>>();
            IEnumerator<EventLogMessage> enumerator = domain.Queue.GetEnumerator();
            foreach (LinkedListNode<DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage> listNode in
                new NodeEnumerator<DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage>(list))
            {
                if (!MessageExists(enumerator, listNode.Value))
                {
                    // this message no longer exists in the internal queue
                    oldMessages.Push(listNode);
                }
                // prepare for next search
                enumerator.Reset();
            }

            while (oldMessages.Count > 0)
            {
                list.Remove(oldMessages.Pop());
            }
        }

        /// <summary>
        /// Try to delete file.
        /// </summary>
        /// <param name="file">File object.</param>
        /// <returns>Success/fail.</returns>
        private bool TryDeleteFile(FileInfo file)
        {
            try
            {
                file.Delete();
                return true;
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Controllers.CapiDebug.TraceException(ex,
                    "[Internal.EventLog.TryDeleteFile]");
                return false;
            }
        }

        private bool TryFindTitle(int domainId, int messageNumber,
             Stream stream, out CompositeString title)
        {
            // Matches a title element by name regardless of case, and by domain and number
            // attributes written in invariant culture; domain 1 and number 10 compare against "1"
            // and "10". Only the first match is parsed.
            XmlTextReader reader = new XmlTextReader(stream);
            reader.XmlResolver = null;
            reader.WhitespaceHandling = WhitespaceHandling.Significant;
            string _domainId = domainId.ToString(CultureInfo.InvariantCulture);
            string _messageNumber = messageNumber.ToString(CultureInfo.InvariantCulture);
            title = null;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element &&
                    0 == string.Compare(reader.Name, "title", true) &&
                    0 == string.Compare(reader.GetAttribute("domain"), _domainId) &&
                    0 == string.Compare(reader.GetAttribute("number"), _messageNumber))
                {
                    title = CompositeString.Parse(reader);
                    break;
                }
            }
            return null != title;
        }

        private void UpdateInternalLog(int domainId)
        {
            if (null == _domains)
            {
                GetCategories();
            }
            Domain domain = GetDomain(domainId);
            Adapters.EventLog adapter = domain.GetAdapter();
            // Fetching from 0 gets the whole remote log, so the queue can drop messages the
            // controller no longer holds as well as add new ones.
            List<Adapters.EventLogMessage> messages = adapter.GetMessages(0);
            UpdateInternalQueue(domain, messages);
        }

        /// <summary>
        /// Compare the list with the internal log, remove messages
        /// no longer present and return the new messages.
        /// </summary>
        /// <param name="domainId">Domain id.</param>
        /// <returns>New messages.</returns>
        private Stack<EventLogMessage> UpdateList(int domainId,
            LinkedList<DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage> list)
        {
            Domain domain = GetDomain(domainId);
            // New messages are gathered before the list is pruned; the caller receives them to
            // add, while this method only shortens the list.
            Stack<Internal.EventLogMessage> messages
                = FindNewMessages(domain, list);
            RemoveOldMessages(domain, list);
            return messages;
        }

        class AdaptMessageComparer : IComparer<Adapters.EventLogMessage>
        {
            #region IComparer<Adapters.EventLogMessage> Members

            /// <summary>
            /// Orders adapter messages by sequence number only; the BinarySearch calls above depend
            /// on this ordering.
            /// </summary>
            public int Compare(Adapters.EventLogMessage x, Adapters.EventLogMessage y)
            {
                return x.SequenceNumber.CompareTo(y.SequenceNumber);
            }

            #endregion
        }

        AdaptMessageComparer _messageComparer = new AdaptMessageComparer();

        /// <summary>
        /// Messages are added at the front, so the front is the newest and CurrentSequenceNo reads
        /// its number; beyond MaxQueue the oldest is dropped from the back. _cursor is non-null
        /// only between BeginReverseSearch and EndSearch.
        /// </summary>
        class MessageQueue : IEnumerable<Internal.EventLogMessage>
        {
            LinkedList<Internal.EventLogMessage> _q = new LinkedList<Internal.EventLogMessage>();
            LinkedListNode<Internal.EventLogMessage> _cursor;

            public bool IsEmpty
            {
                get { return 0 == _q.Count; }
            }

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

            public void BeginReverseSearch()
            {
                if (null != _cursor)
                {
                    throw new InvalidOperationException();
                }
                _cursor = _q.Last;
            }

            public void Clear()
            {
                _q.Clear();
            }

            public void Enqueue(Internal.EventLogMessage message)
            {
                if (null != _cursor)
                {
                    throw new InvalidOperationException();
                }
                _q.AddFirst(message);
                // Example: with 1024 messages queued, adding one more removes the entry at the
                // back, so the count stays at 1024.
                if (_q.Count > MaxQueue)
                {
                    _q.RemoveLast();
                }
            }

            public void EndSearch()
            {
                _cursor = null;
            }

            public void Remove(int domainId)
            {
                Stack<Internal.EventLogMessage> entries =
                    new Stack<Internal.EventLogMessage>();
                foreach (Internal.EventLogMessage message in _q)
                {
                    // A domain id of 0 matches every message, so Remove(0) empties the queue.
                    if (message.DomainId == domainId || domainId == 0)
                    {
                        entries.Push(message);
                    }
                }
                RemoveRange(entries);
            }

            public void RemoveRange(IEnumerable<Internal.EventLogMessage> messages)
            {
                foreach (Internal.EventLogMessage message in messages)
                {
                    _q.Remove(message);
                }
            }

            public Internal.EventLogMessage Search(int number)
            {
                // Walking Previous moves from the back toward the front; the cursor stays on a
                // match, so the next call resumes from there.
                while (null != _cursor)
                {
                    if (_cursor.Value.SequenceNumber == number)
                    {
                        return _cursor.Value;
                    }
                    _cursor = _cursor.Previous;
                }
                return null;
            }

            public void Trim(IEnumerable<Internal.EventLogMessage> subset)
            {
                // Each kept message is added at the front, so the last one in subset becomes the
                // front; an ascending subset therefore leaves the queue newest first again.
                _q.Clear();
                foreach (Internal.EventLogMessage message in subset)
                {
                    _q.AddFirst(message);
                }
            }

            public IEnumerator<Internal.EventLogMessage> GetEnumerator()
            {
                return _q.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return _q.GetEnumerator();
            }
        }

        #region IEventLog Members

        public uint Subscribe(EventId eventID, object sender, EventHandler handler)
        {
            // Subscriptions go through domain 0's adapter, so the domain list must already be
            // loaded and must contain id 0.
            Adapters.EventLog adapter = GetAdapter(0);
            return adapter.Subscribe(eventID, sender, handler);
        }

        public void Unsubscribe(uint cookie)
        {
            Adapters.EventLog adapter = GetAdapter(0);
            adapter.Unsubscribe(cookie);
        }

        #endregion
    }
}
