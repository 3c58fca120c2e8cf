/*
 * Keeps a growing local copy of the controller's event log and raises MessageAdded for each new
 * message. Create loads the message texts, fetches the existing messages and then subscribes, all
 * while restarts are blocked; failures are reported and a log object is still returned. Each
 * controller callback is serialized through a one-slot semaphore and fetches only messages whose
 * sequence number is past _lastMessage. A callback number lower than _lastMessage is treated as a
 * possible log reset, which clears the local copy and refetches from the start.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Retained
{
    public sealed class RobRetainedEventLog : IDisposable
    {
        /// <summary>
        /// Triggered when a message is added to the log (non-UI thread!)
        /// </summary>
        public event Action<RobRetainedEventLogMessage> MessageAdded;

        public ReadOnlyObservableCollection<RobRetainedEventLogMessage> Messages { get; private set; }

        RobControllerConnection _conn;
        uint _cookie;
        RobElogTexts _texts;
        /// <summary>
        /// Highest sequence number seen so far; 0 means nothing fetched yet, which also makes
        /// GetMessages use the enabled domains.
        /// </summary>
        uint _lastMessage;

        ObservableCollection<RobRetainedEventLogMessage> _messages = new ObservableCollection<RobRetainedEventLogMessage>();
        SemaphoreSlim _semaphore = new SemaphoreSlim(1);

        private RobRetainedEventLog(RobControllerConnection conn)
        {
            _conn = conn;
            Messages = new ReadOnlyObservableCollection<RobRetainedEventLogMessage>(_messages);
        }

        internal static async Task<RobRetainedEventLog> Create(RobControllerConnection conn)
        {
            RobRetainedEventLog elog = new RobRetainedEventLog(conn);
            try
            {
                // Texts must be loaded before the first fetch, because GetMessages uses them to
                // build titles and domain names.
                using (conn.BlockRestart())
                {
                    elog._texts = await conn.GetRetained().LocalizedTexts.ElogTexts;
                    await elog.GetMessages();
                    elog._cookie = await conn.EventLog.Subscribe(elog.OnMessage);
                }
            }
            catch (RobApiException ex) when (ex.RobHResult == RobHResult.ROB_E_NOTCONNECTED)
            {
                RobHostServices.OnInternalException(ex);
            }
            catch (Exception ex)
            {
                RobHostServices.OnInternalException(ex, true);
            }
            return elog;
        }


        /// <summary>
        /// The subscription is removed; the semaphore is left undisposed, so a callback still
        /// arriving afterwards cannot fail on it.
        /// </summary>
        public void Dispose()
        {
            // A log whose Create failed before subscribing still holds cookie 0 here.
            this._conn.TryUnsubscribe(_cookie);
            this.MessageAdded = null;
        }

        /// <summary>
        /// Being async void, nothing awaits this; errors after the semaphore wait are caught below
        /// so none escape.
        /// </summary>
        async void OnMessage(uint seqNo)
        {
            // For some weird cases when the system is very busy, we seem to get api callbacks out of order!

            await _semaphore.WaitAsync();
            try
            {
                if (!_conn.IsConnected)     // Due to the delay introduced by waiting on the _semaphore this can have changed
                    return;
                // Compares the first message returned for these arguments with the oldest cached
                // one; if it is newer, the log is taken as reset and the cache starts over from 0.
                // If either sequence is empty, First throws and the bare catch ends the callback
                // without fetching.
                if (seqNo < _lastMessage)
                {
                    RobEventLogMessage[] msgs = await _conn.EventLog.GetMessages(0, 0, 1);
                    if (msgs.First().TimeStamp > _messages.First().Message.TimeStamp)
                    {
                        _messages.Clear();
                        _lastMessage = 0;
                    }
                }
                await GetMessages();
                return;
            }
            catch 
            {
                return;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        async Task GetMessages()
        {
            IEnumerable<int> domains;
            // First time it is worth filtering on enabled domains (optimization)
            if (_lastMessage == 0)
                domains = this._texts.GetEnabledDomains();
            else
                domains = new[] { 0, 10, 12 };

            List<RobEventLogMessage> list = new List<RobEventLogMessage>();
            foreach (int domain in domains)
            {
                list.AddRange(await this._conn.EventLog.GetMessages(domain, _lastMessage));
            }
            // Distinct relies on the message type's own equality; sorting by SeqNo keeps
            // _lastMessage rising and messages appended in order.
            foreach (RobEventLogMessage m in list.Distinct().OrderBy( m => m.SeqNo))
            {
                if (m.SeqNo > _lastMessage)
                    _lastMessage = m.SeqNo;
                // The title is awaited per message, so each one is added and announced before the
                // next is built.
                var elogMsg = new RobRetainedEventLogMessage(m, await this._texts.GetMessageTitleAsync(m),
                    this._texts.GetDomainName(m.Domain));
                this._messages.Add(elogMsg);
                if (this.MessageAdded != null)
                    this.MessageAdded(elogMsg);
            }
        }
    }
}
