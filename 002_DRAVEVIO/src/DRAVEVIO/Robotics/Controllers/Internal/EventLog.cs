/*
 * Mirrors the controller's event log locally, split into categories called domains. Categories
 * come from a domain XML file in the release language folder plus the files a registry file names.
 * These are downloaded through the controller cache and parsed with XPath. Each category gets a
 * Domain with a lazily created adapter and a MessageQueue capped at MaxQueue. UpdateMessages
 * either adds the messages the adapter reports from the queue's first sequence number, or reloads
 * the list, resynchronises the queue and reconciles a caller's linked list against it. Dispose or
 * a disconnect drops the categories, registry, cached files and domains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using Ril = DRAVEVIO.Robotics.Controllers.Internal.Util.ResourceImportLibrary;
using DRAVEVIO.Robotics.Controllers.Internal.Util;
using EventLogDomain = DRAVEVIO.Robotics.Controllers.EventLogDomain;
using DRAVEVIO.Robotics;

namespace DRAVEVIO.Robotics.Controllers.Internal {
  [EditorBrowsable(EditorBrowsableState.Never)]	// Make invisible for general usage (VB-users don't see this currently)
  sealed class EventLog : ControllerBoundObject {
    const string CommonLog = "/0";
    const string EventLogs = "/EVENTLOGS";
    /// <summary>
    /// Size limit for each domain's queue; Enqueue drops the entry at the back once it is exceeded.
    /// </summary>
    const int MaxQueue = 1024;

    /// <summary>
    /// Both URLs stay null until Init runs.
    /// </summary>
    Url _commonLogUrl;
    Url _url;
    /// <summary>
    /// Null until first loaded by GetCategories or the update methods; ClearCachedData sets them
    /// back to null.
    /// </summary>
    List<EventLogCategory> _categories;
    List<Domain> _domains;
    EventLogRegistry _registry;

    // Hashtable of cached files: maps remote path name to local representative
    Dictionary<string, FileInfo> _cachedFiles = new Dictionary<string, FileInfo>();

    public EventLog(Controller ctrl)
        : base(ctrl) {
    }

    public Url CommonLogUrl {
      get {
        return _commonLogUrl;
      }
    }

    public Url Url {
      get {
        return _url;
      }
    }

    /// <summary>
    /// Orders adapter messages by sequence number for List.BinarySearch, which only gives correct
    /// answers when the adapter lists are sorted ascending by that number.
    /// </summary>
    private class AdaptMessageComparer : IComparer<Adapters.EventLogMessage> {
      public int Compare(Adapters.EventLogMessage x, Adapters.EventLogMessage y) {
        return x.SequenceNumber.CompareTo(y.SequenceNumber);
      }
    }

    private AdaptMessageComparer _messageComparer = new AdaptMessageComparer();

    #region Internal log
    /// <summary>
    /// Loads the categories first because GetAdapter needs the domain list, then clears every log
    /// on the controller through domain 0's adapter. If there is no domain 0, GetDomain throws
    /// ArgumentException.
    /// </summary>
    public void Clear() {
      lock (this) {
        if (_categories == null) {
          GetCategories();
        }

        Adapters.EventLog adapDomain = GetAdapter(0);
        adapDomain.ClearAll();
      }
    }

    /// <summary>
    /// Clears one domain both on the controller and in its local queue. The domains must already be
    /// loaded, because unlike Clear() this method doesn't load them.
    /// </summary>
    public void Clear(int id) {
      lock (this) {
        Domain domain = GetDomain(id);
        Adapters.EventLog adapDomain = domain.GetAdapter();
        adapDomain.Clear();
        domain.Queue.Clear();
      }
    }

    public override void Dispose() {
      base.Dispose();

      ClearCachedData();
    }

    /// <summary>
    /// Categories and domains are loaded once under the lock, and later calls return the same list
    /// until the cached data is cleared.
    /// </summary>
    public List<EventLogCategory> GetCategories() {
      lock (this) {
        if (_categories == null) {
          LoadCategories();
          CreateDomains();
        }
      }

      return _categories;
    }

    /// <summary>
    /// The registry maps a domain and message number to a text file path, and OpenFile keeps that
    /// file, so descriptors from one file cost a single download.
    /// </summary>
    public EventLogDescriptor GetDescriptors(int domainId, int messageNumber) {
      lock (this) {
        EventLogRegistry registry = GetRegistry();
        string path = registry.GetTextPath(domainId, messageNumber);
        EventLogDescriptor descriptors = Parse(path, domainId, messageNumber);
        return descriptors;
      }
    }

    /// <summary>
    /// The log URL is the controller URL plus "/EVENTLOGS", and the common log is that plus "/0".
    /// </summary>
    public override void Init() {
      _url = this.Controller.Url + EventLogs;
      _commonLogUrl = _url + CommonLog;
    }

    /// <summary>
    /// With a list from the caller, the adapter's list is read from 0 and the queue is brought in
    /// line with it. The queue messages missing from the list are returned, and list entries no
    /// longer in the queue are removed. Without a list, only messages the adapter reports from the
    /// queue's first sequence number are added, and those not seen before are returned.
    /// </summary>
    public Stack<EventLogMessage> UpdateMessages(int category, LinkedList<EventLogDomain.EventLogMessage> dest) {
      Stack<EventLogMessage> messages = null;

      lock (this) {
        // Reload the when the caller gives a list and let InProcessMessageLog's indexer create a new list
        if (dest != null) {
          this.UpdateInternalLog(category);
          messages = this.UpdateList(category, dest);
        } else {
          messages = this.RefreshInternalLog(category);
        }
      }

      return messages;
    }

    public override void HandleConnectionChanged(bool connected) {
      base.HandleConnectionChanged(connected);

      if (!connected) {
        ClearCachedData();
      }
    }

    #region Private methods

    /// <summary>
    /// The expression uses the elog prefix, so it needs a namespace context that binds the prefix
    /// to the domain file's namespace URI.
    /// </summary>
    XPathExpression CompileForCategories(XPathNavigator navigator, string expression) {
      XPathExpression compiledExpr = navigator.Compile(expression);

      XmlNamespaceManager nsMgr = new XmlNamespaceManager(new NameTable());
      nsMgr.AddNamespace("elog", "urn:dravevio-robotics-elog-domains");
      compiledExpr.SetContext(nsMgr);

      return compiledExpr;
    }

    /// <summary>
    /// Domains own adapters, so each one is disposed before the list is dropped.
    /// </summary>
    void ClearCachedData() {
      lock (this) {
        _cachedFiles.Clear();
        _categories = null;
        _registry = null;

        if (_domains != null) {
          _domains.ForEach(delegate(Domain d) {
            d.Dispose();
          });
          _domains.Clear();
          _domains = null;
        }
      }
    }

    /// <summary>
    /// DTDs are parsed, but with no XmlResolver no external resources are fetched. XPathDocument
    /// loads the whole document, so the navigator stays usable after the reader is closed.
    /// </summary>
    XPathNavigator CreateNavigator(Stream stream) {
      XmlReaderSettings settings = new XmlReaderSettings();
      settings.DtdProcessing = DtdProcessing.Parse;
      settings.XmlResolver = null;
      XPathDocument document;
      using (XmlReader reader = XmlReader.Create(stream, settings)) {
        document = new XPathDocument(reader);
      }
      XPathNavigator navigator = document.CreateNavigator();
      return navigator;
    }

    /// <summary>
    /// Creates one domain per category, each at the log URL plus "/" and its id. CompareExchange
    /// installs the list only if none is in place yet.
    /// </summary>
    void CreateDomains() {
      List<Domain> domains = new List<Domain>();

      Domain domain;
      foreach (EventLogCategory cat in _categories) {
        domain = new Domain(cat.Id, _url);
        domains.Add(domain);
      }

      Interlocked.CompareExchange(ref _domains, domains, null);
    }

    FileInfo Download(string path) {
      // There has to be a cache of "last accessed files" in the controller
      // environment, so that sequential element accesses can be serviced from its
      // cache. This design avoids to extensive memory consumption for infrequently
      // accessed resources (i.e. resources read once).
      FileInfo result = this.Controller.Cache.GetToTemp(path);
      if (result == null) {
        result = this.Controller.FileSystem.DownloadToTemp(path);
        this.Controller.Cache.Add(path, result);
      }
      return result;
    }

    /// <summary>
    /// Removes queue messages that are gone from the adapter list, then adds list messages the
    /// queue lacks; both steps binary-search the list and so need it sorted.
    /// </summary>
    void UpdateInternalQueue(Domain domain, List<Adapters.EventLogMessage> messages) {
      RemoveOldMessages(domain.Queue, messages);
      EnqueueNewMessages(domain, messages, null);
    }

    void RemoveOldMessages(MessageQueue queue, List<Adapters.EventLogMessage> messages) {
      Adapters.EventLogMessage messageSearch = new Adapters.EventLogMessage();

      // Matches are collected first, because removing from the linked list while enumerating it
      // would make the enumerator throw.
      Stack<EventLogMessage> toRemove = new Stack<EventLogMessage>();
      foreach (EventLogMessage message in queue) {
        messageSearch.SequenceNumber = message.SequenceNumber;
        // A negative BinarySearch result means the sequence number is not in the adapter list.
        bool isSet = (messages.BinarySearch(messageSearch, _messageComparer) < 0);
        if (isSet) {
          toRemove.Push(message);
        }
      }
      queue.RemoveRange(toRemove);
    }

    void EnqueueNewMessages(Domain domain, List<Adapters.EventLogMessage> messages, Stack<EventLogMessage> @new) {
      bool[] found = new bool[messages.Count];

      Adapters.EventLogMessage messageSearch = new Adapters.EventLogMessage();
      foreach (EventLogMessage message in domain.Queue) {
        messageSearch.SequenceNumber = message.SequenceNumber;
        int index = messages.BinarySearch(messageSearch, _messageComparer);
        if (index >= 0) {
          found[index] = true;
        }
      }

      {
        for (int i = 0; i < found.Length; i++) {
          if (!found[i]) {
            EventLogMessage message = new EventLogMessage(this, messages[i]);
            domain.Queue.Enqueue(message);
            if (@new != null) {
              @new.Push(message);
            }
          }
        }
      }
    }

    /// <summary>
    /// Looks up the list's messages in order using the queue's reverse cursor, which only moves
    /// toward the front, and stops at the first miss. The result is the longest leading run of the
    /// list found in that order from the back.
    /// </summary>
    List<EventLogMessage> SearchQueueForExisting(Domain domain, List<Adapters.EventLogMessage> messages) {
      List<EventLogMessage> searchSet = new List<EventLogMessage>();

      for (int i = 0; i < messages.Count; i++) {
        EventLogMessage s = domain.Queue.Search(messages[i].SequenceNumber);
        if (s == null) {
          break;
        }
        searchSet.Add(s);
      }
      return searchSet;
    }

    /// <summary>
    /// Shrinks the queue to the messages the reverse search found and returns how many were kept.
    /// EndSearch runs in finally, because a cursor left set makes Enqueue and BeginReverseSearch
    /// throw InvalidOperationException.
    /// </summary>
    int RelinkInternalQueue(Domain domain, List<Adapters.EventLogMessage> messages) {
      int result = 0;
      try {
        domain.Queue.BeginReverseSearch();

        List<EventLogMessage> searchSet = this.SearchQueueForExisting(domain, messages);
        domain.Queue.Trim(searchSet);
        result = searchSet.Count;

      } finally {
        domain.Queue.EndSearch();
      }

      return result;
    }

    /// <summary>
    /// Follows Previous links from start until a message with the sequence number turns up, and
    /// returns null if the chain ends first.
    /// </summary>
    static EventLogMessage FindMessage(EventLogMessage start, int sequenceNo) {
      EventLogMessage result = null;
      for (EventLogMessage message = start; message != null; message = message.Previous) {
        if (message.SequenceNumber == sequenceNo) {
          result = message;
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// Pushes each queue message, front first, that the caller's list lacks, so the stack pops them
    /// from back to front. With a queue of 7, 6, 5 and a list holding only 5, popping yields 6 and
    /// then 7.
    /// </summary>
    Stack<EventLogMessage> FindNewMessages(Domain domain, LinkedList<EventLogDomain.EventLogMessage> list) {
      Stack<EventLogMessage> result = new Stack<EventLogMessage>(list.Count);

      foreach (EventLogMessage internalMessage in domain.Queue) {
        if (!MessageExists(list, internalMessage)) {
          result.Push(internalMessage);
        }
      }

      return result;
    }

    Adapters.EventLog GetAdapter(int domainId) {
      Domain domain = this.GetDomain(domainId);
      return domain.GetAdapter();
    }

    /// <summary>
    /// Needs the domains loaded; an id with no domain throws ArgumentException naming domainId.
    /// </summary>
    Domain GetDomain(int domainId) {
      Domain result = _domains.Find(delegate(Domain domain) {
        return domain.Id == domainId;
      });

      if (result == null) {
        throw new ArgumentException(string.Empty, "domainId");
      }

      return result;
    }

    /// <summary>
    /// For the two-letter culture name "en", the path is the RELEASE folder plus
    /// "/language/en/Controller/Elog/elog_domains.xml".
    /// </summary>
    string GetElogDomainPath() {
      string path = this.Controller.Environment.Release +
                    "/language/" +
                    this.Controller.CultureInfo.TwoLetterISOLanguageName +
                    "/Controller/Elog/elog_domains.xml";
      return path;
    }

    string GetElogRegistryPath() {
      string path = this.Controller.Environment.Internal + "/elogtext_registry.xml";
      return path;
    }

    /// <summary>
    /// The temp file is parsed with the controller's culture and then deleted; a failed delete is
    /// only traced. CompareExchange keeps any registry already installed.
    /// </summary>
    EventLogRegistry GetRegistry() {
      if (_registry == null) {
        string path = GetElogRegistryPath();
        FileInfo file = Download(path);
        try {
          EventLogRegistry newReg = null;
          using (FileStream stream = file.OpenRead()) {
            newReg = EventLogRegistry.Parse(this.Controller.CultureInfo, stream);
          }
          Interlocked.CompareExchange(ref _registry, newReg, null);
        } finally {
          TryDeleteFile(file);
        }
      }
      return _registry;
    }

    /// <summary>
    /// Static categories go first, so on a duplicate id the static one wins.
    /// </summary>
    void LoadCategories() {
      List<EventLogCategory> staticCategories = GetStaticCategories();
      EventLogRegistry registry = GetRegistry();
      List<EventLogCategory> dynamicCategories = GetDynamicCategories(registry);

      List<EventLogCategory> cats = MergeCategories(staticCategories, dynamicCategories);
      Interlocked.CompareExchange(ref _categories, cats, null);
    }

    static List<EventLogCategory> MergeCategories(List<EventLogCategory> @static, List<EventLogCategory> @dynamic) {
      for (int i = 0; i < @dynamic.Count; i++) {
        EventLogCategory dynamicCat = @dynamic[i];

        for (int j = 0; j < @static.Count; j++) {
          EventLogCategory staticCat = @static[j];
          if (staticCat.Id == dynamicCat.Id) {
            dynamicCat = null;
            break;
          }
        }

        if (dynamicCat != null) {
          @static.Add(dynamicCat);
        }
      }

      return @static;
    }

    List<EventLogCategory> GetDynamicCategories(EventLogRegistry reg) {
      List<EventLogCategory> cats = new List<EventLogCategory>();

      foreach (string source in reg.GetDomainSources()) {
        cats.AddRange(this.DownloadAndParseCategories(source));
      }

      return cats;
    }

    List<EventLogCategory> GetStaticCategories() {
      string path = this.GetElogDomainPath();
      return this.DownloadAndParseCategories(path);
    }

    /// <summary>
    /// The stream closes before finally deletes the temp file. Unlike in GetRegistry, a failed
    /// delete throws here.
    /// </summary>
    List<EventLogCategory> DownloadAndParseCategories(string path) {
      FileInfo file = Download(path);
      try {
        using (FileStream stream = file.OpenRead()) {
          List<EventLogCategory> cats = ParseCategories(stream);
          return cats;
        }
      } finally {
        file.Delete();
      }
    }

    /// <summary>
    /// Advances the caller's enumerator over the queue, which holds higher sequence numbers nearer
    /// the front. For a queue of 7, 6, 5 and an external number of 6, it passes 7 and matches 6.
    /// The caller must reset the enumerator between searches.
    /// </summary>
    bool MessageExists(IEnumerator<EventLogMessage> queue, EventLogDomain.EventLogMessage externalMessage) {
      int extSeqno = externalMessage.SequenceNumber;
      while (queue.MoveNext()) {
        EventLogMessage currentInternalMessage = queue.Current;
        int intSeqno = currentInternalMessage.SequenceNumber;

        // Both are sorted so if externalMessage is smaller we can give up.
        if (extSeqno > intSeqno) {
          return false;
        }

        if (intSeqno == extSeqno) {
          return true;
        }
      }

      return false;
    }


    /// <summary>
    /// Assumes the list, like the queue, holds higher sequence numbers first.
    /// </summary>
    bool MessageExists(LinkedList<EventLogDomain.EventLogMessage> list, EventLogMessage message) {
      int intSeqno = message.SequenceNumber;
      foreach (EventLogDomain.EventLogMessage currentInternalMessage in list) {
        int extSeqno = currentInternalMessage.SequenceNumber;

        // Both are sorted so if externalMessage is smaller we can give up.
        if (intSeqno > extSeqno) {
          break;
        }

        if (extSeqno == intSeqno) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Each path is downloaded once while the cache lasts. Every call opens a new read stream,
    /// which the caller must dispose.
    /// </summary>
    Stream OpenFile(string path) {
      FileInfo file = null;

      if (!_cachedFiles.ContainsKey(path)) {
        file = Download(path);
        _cachedFiles.Add(path, file);
      } else {
        file = _cachedFiles[path];
      }

      return file.OpenRead();
    }

    EventLogDescriptor Parse(string path, int domainId, int messageNumber) {
      using (Stream stream = OpenFile(path)) {
        EventLogDescriptor descriptor = EventLogDescriptor.Parse(stream, domainId, messageNumber);
        return descriptor;
      }
    }

    /// <summary>
    /// Each domain element becomes a category whose caption is the element's text and whose id is
    /// its first attribute read as an integer; ValueAsInt throws on a non-integer.
    /// </summary>
    List<EventLogCategory> ParseCategories(Stream xmlStream) {
      XPathNavigator navigator = CreateNavigator(xmlStream);
      XPathExpression compiledExpr = CompileForCategories(navigator, "/elog:elog_domains/elog:domain");

      XPathNodeIterator iterator = navigator.Select(compiledExpr);
      List<EventLogCategory> categories = new List<EventLogCategory>();
      while (iterator.MoveNext()) {
        XPathNavigator current = iterator.Current;

        string caption = current.Value;
        current.MoveToFirstAttribute();
        int id = current.ValueAsInt;

        EventLogCategory c = new EventLogCategory(id, caption, caption, this);
        categories.Add(c);
      }

      return categories;
    }

    Stack<EventLogMessage> RefreshInternalLog(int domainId) {
      // _domains are loaded lazilly...
      if (_domains == null) {
        GetCategories();
      }

      Domain domain = this.GetDomain(domainId);
      Adapters.EventLog adapDomain = domain.GetAdapter();
      // The queue's first sequence number, or 0 for an empty queue, is the adapter's starting
      // point.
      List<Adapters.EventLogMessage> messages = adapDomain.GetMessages(domain.Queue.CurrentSequenceNo);

      Stack<EventLogMessage> newObjects = new Stack<EventLogMessage>();
      EnqueueNewMessages(domain, messages, newObjects);

      return newObjects;
    }

    void RemoveOldMessages(Domain domain, LinkedList<EventLogDomain.EventLogMessage> list) {
      // Calculate removal set
      //
      // When removing multiple entries it's a good idea to follow the order
      // they appear in the linked list (otherwise we risk stack overflow!).
      //
      // By releasing the external messages in reverse order, the internal
      // message queue will grow (if there is anything to release at all,
      // it always do) and consequently, when the left-most node is
      // released it will always be the right-most node of the doubly linked list.
      Stack<LinkedListNode<EventLogDomain.EventLogMessage>> release = new Stack<LinkedListNode<EventLogDomain.EventLogMessage>>();
      // One enumerator is shared by all searches and reset after each, so every lookup starts at
      // the queue's front.
      IEnumerator<EventLogMessage> jit = domain.Queue.GetEnumerator();
      foreach (LinkedListNode<EventLogDomain.EventLogMessage> node in new NodeEnumerator<EventLogDomain.EventLogMessage>(list)) {
        EventLogDomain.EventLogMessage externalMessage = node.Value;

        bool isSet = MessageExists(jit, externalMessage);
        if (!isSet) {
          release.Push(node);
        }

        jit.Reset();
      }

      // Remove old messages
      while (release.Count > 0) {
        list.Remove(release.Pop());
      }
    }

    /// <summary>
    /// Traces the exception and returns false instead of throwing, so an undeletable temp file
    /// doesn't fail the caller.
    /// </summary>
    bool TryDeleteFile(FileInfo file) {
      try {
        file.Delete();
        return true;
      } catch (Exception ex) {
        CapiDebug.TraceException(ex, "[Internal.EventLog.TryDeleteFile]");
        return false;
      }
    }

    /// <summary>
    /// Finds the first title element, with its name matched case-insensitively, whose domain and
    /// number attributes equal the invariant-culture ids; a missing attribute never matches.
    /// </summary>
    bool TryFindTitle(int domainId, int messageNumber, Stream stream, out CompositeString title) {
      XmlTextReader reader = new XmlTextReader(stream);
      reader.XmlResolver = null;

      // Vital we don't ignore white space characters!
      reader.WhitespaceHandling = WhitespaceHandling.Significant;

      string s1 = domainId.ToString(CultureInfo.InvariantCulture);
      string s2 = messageNumber.ToString(CultureInfo.InvariantCulture);
      title = null;

      while (reader.Read()) {
        if (reader.NodeType == XmlNodeType.Element &&
            string.Compare(reader.Name, "title", true) == 0 &&
            string.Compare(reader.GetAttribute("domain"), s1, false) == 0 &&
            string.Compare(reader.GetAttribute("number"), s2, false) == 0) {
          title = CompositeString.Parse(reader);
          break;
        }
      }

      return title != null;
    }

    void UpdateInternalLog(int domainId) {
      // _domains are loaded lazilly...
      if (_domains == null) {
        GetCategories();
      }

      Domain domain = GetDomain(domainId);
      Adapters.EventLog adapDomain = domain.GetAdapter();
      // Unlike RefreshInternalLog, this passes 0, and UpdateInternalQueue treats the result as the
      // full list, dropping queue messages absent from it.
      List<Adapters.EventLogMessage> messages = adapDomain.GetMessages(0);

      // EnqueueNewMessages will release all messages that exists at the
      // external list but NOT within the same part of the internal list
      // and then append any new messages at the end of the list.
      UpdateInternalQueue(domain, messages);
    }

    /// <summary>
    /// New messages are found before the caller's list is pruned; both steps compare against the
    /// queue as already updated.
    /// </summary>
    Stack<EventLogMessage> UpdateList(int domainId, LinkedList<EventLogDomain.EventLogMessage> list) {
      Domain domain = this.GetDomain(domainId);

      Stack<EventLogMessage> newObjects = FindNewMessages(domain, list);
      RemoveOldMessages(domain, list);

      return newObjects;
    }
    #endregion

    #region Message log 
    /// <summary>
    /// Subscribes through domain 0's adapter, and the returned cookie is what Unsubscribe takes.
    /// The domains must already be loaded.
    /// </summary>
    public uint Subscribe(Adapters.EventId eventID, object sender, EventHandler handler) {
      Adapters.EventLog adapDomain = GetAdapter(0);
      return adapDomain.Subscribe(eventID, sender, handler);
    }

    public void Unsubscribe(uint cookie) {
      Adapters.EventLog adapDomain = GetAdapter(0);
      adapDomain.Unsubscribe(cookie);
    }

    #endregion

    #endregion

    /// <summary>
    /// One event log category: its id, its URL below the log URL (id 3 gives ".../3"), a lazily
    /// created adapter and its message queue.
    /// </summary>
    class Domain : IDisposable {
      private int _id;
      private Url _url;
      private Adapters.EventLog _adapter;
      private MessageQueue _queue = new MessageQueue();

      public Domain(int id, Url eventLogUrl) {
        _id = id;
        _url = Url.Append(eventLogUrl, "/" + id.ToString());
      }

      public int Id {
        get {
          return _id;
        }
      }

      public MessageQueue Queue {
        get {
          return _queue;
        }
      }

      /// <summary>
      /// If two threads create an adapter at once, CompareExchange keeps the first and the other
      /// thread disposes its own.
      /// </summary>
      public Adapters.EventLog GetAdapter() {
        if (_adapter == null) {
          Adapters.EventLog adapters = new Adapters.EventLog(_url);
          if (Interlocked.CompareExchange(ref _adapter, adapters, null) != null) {
            adapters.Dispose();
          }
        }

        return _adapter;
      }

      public void Dispose() {
        if (_adapter != null) {
          _adapter.Dispose();
        }
      }
    }

    /// <summary>
    /// Linked list with the most recently enqueued message at the front. The cursor is set only
    /// during a reverse search, and Enqueue and BeginReverseSearch refuse to run while it is set.
    /// </summary>
    class MessageQueue : IEnumerable<EventLogMessage> {
      private LinkedList<EventLogMessage> _q = new LinkedList<EventLogMessage>();
      private LinkedListNode<EventLogMessage> _cursor;

      public bool IsEmpty {
        get {
          return _q.Count == 0;
        }
      }

      public int CurrentSequenceNo {
        get {
          if (IsEmpty) {
            return 0;
          }
          return _q.First.Value.SequenceNumber;
        }
      }

      /// <summary>
      /// Starts from the back. It must be paired with EndSearch, because searches cannot nest.
      /// </summary>
      public void BeginReverseSearch() {
        if (_cursor != null) {
          throw new InvalidOperationException();
        }

        _cursor = _q.Last;
      }

      public void Clear() {
        _q.Clear();
      }

      public void Enqueue(EventLogMessage message) {
        if (_cursor != null) {
          throw new InvalidOperationException();
        }

        _q.AddFirst(message);

        // Example: enqueuing the 1025th message drops the one at the back.
        if (_q.Count > EventLog.MaxQueue) {
          _q.RemoveLast();
        }
      }

      public void EndSearch() {
        _cursor = null;
      }

      /// <summary>
      /// Domain id 0 removes every message.
      /// </summary>
      public void Remove(int domainId) {
        Stack<EventLogMessage> stack = new Stack<EventLogMessage>();

        foreach (EventLogMessage message in _q) {
          if (message.DomainId == domainId || domainId == 0) {
            stack.Push(message);
          }
        }

        this.RemoveRange(stack);
      }

      public void RemoveRange(IEnumerable<EventLogMessage> messages) {
        foreach (EventLogMessage message in messages) {
          _q.Remove(message);
        }
      }

      /// <summary>
      /// Moves the cursor toward the front and leaves it on a match, so the next search continues
      /// from there. After a miss the cursor is null, and later searches return null.
      /// </summary>
      public EventLogMessage Search(int number) {
        while (_cursor != null) {
          if (_cursor.Value.SequenceNumber == number) {
            return _cursor.Value;
          }

          _cursor = _cursor.Previous;
        }

        return null;
      }

      /// <summary>
      /// Replaces the contents with subset. Adding each message to the front reverses the order, so
      /// subset's last element ends up at the front.
      /// </summary>
      public void Trim(IEnumerable<EventLogMessage> subset) {
        _q.Clear();
        foreach (EventLogMessage message in subset) {
          _q.AddFirst(message);
        }
      }

      #region IEnumerable<EventLogMessage> Members

      public IEnumerator<EventLogMessage> GetEnumerator() {
        return _q.GetEnumerator();
      }

      #endregion

      #region IEnumerable Members

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return (System.Collections.IEnumerator)_q.GetEnumerator();
      }

      #endregion
    }

  } // end class
} // end namespace DRAVEVIO.Robotics.Controllers.Internal
