/*
 * Keeps one RWS event subscription group per instance, together with the secure WebSocket that
 * delivers its events. Subscribe registers each resource over HTTP through the supplied client.
 * The first call POSTs to create a group, reads the group id from the reply and opens the
 * WebSocket; later calls PUT the resource into that group, and Unsubscribe DELETEs it. Incoming
 * frames are parsed from XHTML into response items, each mapped back to its resource path and
 * raised through DataReceived, or passed on raw through BinaryDataReceived. Subscribe, Unsubscribe
 * and Disconnect are serialized by one semaphore, and Disconnect clearing the socket field is what
 * makes the handlers drop late events.
 */
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.Transport.RWS
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Security.Authentication;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using WebSocketSharp;

    internal class RwsSubscriptionWebSocket : IRwsWebSocket
    {
        /// <summary>
        /// Delay between keep-alive pings in milliseconds, so a ping goes out about every 10
        /// seconds while the socket is open.
        /// </summary>
        private const int _pingFrequency = 10000;
        private static readonly XNamespace _ns = "http://www.w3.org/1999/xhtml";
        private HttpClient _httpClient;
        private IRwsClient _rwsClient;
        private NetworkCredential _creds;
        private CookieContainer _cookies;
        /// <summary>
        /// Group id, taken as the last path segment of the group link returned by the first POST.
        /// It is reused for the PUT and DELETE URLs and is kept across Disconnect.
        /// </summary>
        private string _subGroup;
        /// <summary>
        /// Non-null only while a connected socket exists; the event handlers and Disconnect test
        /// this field to decide whether events still count.
        /// </summary>
        private WebSocket _subscriptionWebSocket;
        /// <summary>
        /// Initial count of one, so at most one Subscribe, Unsubscribe or Disconnect runs at a
        /// time, across their awaits.
        /// </summary>
        private SemaphoreSlim _semaphore;
        private int _webSocketId;

        public event EventHandler<RwsDataReceivedEventArgs> DataReceived;
        public event EventHandler<RwsBinaryDataReceivedEventArgs> BinaryDataReceived;
        /// <summary>
        /// Raised when the server or network closes the socket, but not after Disconnect, which
        /// clears the field before closing.
        /// </summary>
        public event EventHandler WebSocketClosed;

        /// <summary>
        /// Static, so subscription ids are unique across every instance in the process, not just
        /// within one group; _lock guards it together with each instance's map.
        /// </summary>
        private static int _nextId = 1;
        private static object _lock = new object();
        /// <summary>
        /// Maps a resource path to the numeric id sent with its subscription; subscribing the same
        /// resource twice without unsubscribing makes Add throw.
        /// </summary>
        private Dictionary<string, int> _resourceToIdMap = new Dictionary<string, int>();
        private static int _nextWebSocketId = 1;

        public RwsSubscriptionWebSocket(IRwsClient client)
        {
            _rwsClient = client;
            // Direct cast, so the client must be an RwsClient or an InvalidCastException follows;
            // its HttpClient, credentials and cookies are borrowed so the socket joins the same
            // authenticated session.
            var rwsClient = (RwsClient)client;
            _httpClient = rwsClient.HttpClient;
            _creds = rwsClient.Creds;
            _cookies = rwsClient.Cookies;
            _semaphore = new SemaphoreSlim(1);
            lock (_lock)
            {
                _webSocketId = _nextWebSocketId++;
            }
        }

        public async Task Disconnect()
        {
            await _semaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                // The field is swapped to null before closing, so the OnClose handler does not
                // raise WebSocketClosed and any frame still arriving is ignored.
                var wsTemp = _subscriptionWebSocket;
                _subscriptionWebSocket = null;
                lock (_lock)
                {
                    // Ids are not reused; the next Subscribe finds no socket, takes the POST path
                    // and creates a new group.
                    _resourceToIdMap.Clear();
                }
                if (wsTemp != null)
                {
                    Log("Disconnecting web socket");
                    // WebSocketSharp's Close is synchronous, so it runs on the thread pool rather
                    // than blocking the caller.
                    await Task.Run(() => { wsTemp.Close(); }).ConfigureAwait(false);
                    Log("Disconnected web socket");
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task Subscribe(string resource, RwsEventPriority prio, bool suppressInitialEvent)
        {
            await _semaphore.WaitAsync().ConfigureAwait(false);

            string responseText;
            try
            {
                int id;

                lock (_lock)
                {
                    id = _nextId++;
                    _resourceToIdMap.Add(resource, id);
                }

                string data, url, restMethod;

                // A missing socket, whether before the first call, after Disconnect or after a
                // failed open, selects the POST path that creates a new group.
                bool firstRequest = _subscriptionWebSocket == null;
                // Form body naming one resource with its id and priority; for id 7, resource
                // /rw/panel/ctrlstate and priority value 1 it reads
                // resources=7&7=/rw/panel/ctrlstate&7-p=1.
                data = $"resources={id}&{id}={resource}&{id}-p={(uint)prio}";
                url = firstRequest ? "/subscription" : "/subscription/" + _subGroup;
                restMethod = firstRequest ? "POST" : "PUT";
                
                if (RobApiSettings.TraceCommands)
                {
                    Log("SUBSCRIBE: group=" + (_subGroup ?? "<NotSet>") + " data=" + data);
                }
                
                var response = await _rwsClient.SendRequestRawAsync(url, restMethod, data, CancellationToken.None).ConfigureAwait(false);
                // Read as text even on error, because the text is needed both for the group link
                // and for the initial event.
                responseText = await response.GetTextAsync().ConfigureAwait(false);

                if (firstRequest && response.Error == null)
                {
                    // The group link is the single anchor with rel=group inside the body's first
                    // div; Single throws if there is none or more than one.
                    var xml = XDocument.Parse(responseText);
                    _subGroup =
                        xml.Root
                            .Element(_ns + "body")
                            .Element(_ns + "div")
                            .Elements(_ns + "a")
                            .Single(e => (string)e.Attribute("rel") == "group")
                            .Attribute("href")
                            .Value;
                    // Only the last path segment is kept, so an href ending in /subscription/12
                    // yields group 12.
                    _subGroup = _subGroup.Split('/').Last();

                    // Awaited while the semaphore is still held, so a following Subscribe waits
                    // until the open attempt has finished; open failures are reported inside and
                    // not rethrown.
                    await OpenSubscriptionWebSocket().ConfigureAwait(false);
                }

                // On failure the resource is forgotten again, so a retry can add it afresh; the
                // finally block still releases the semaphore after the error is passed on.
                if (response.Error != null)
                {
                    lock (_lock)
                    {
                        _resourceToIdMap.Remove(resource);
                    }
                    if (RobApiSettings.TraceCommands)
                    {
                        Log("SUBSCRIBE-RESPONSE ERROR " + response.Error.Message);
                    }
                    RwsHelper.ThrowOnError(response.Error, url, data);
                }
                else if (RobApiSettings.TraceCommands)
                {
                    Log("SUBSCRIBE-RESPONSE OK");
                }
            }
            finally
            {
                _semaphore.Release();
            }

            // Runs after the semaphore is released, so DataReceived handlers may call Subscribe or
            // Unsubscribe without deadlocking. The reply text goes through the same parser as
            // pushed frames, and it is dropped there if the socket failed to open.
            if (responseText != null && !suppressInitialEvent)
                OnTextData(responseText);
        }

        private Task OpenSubscriptionWebSocket()
        {
            return Task.Run(() =>
            {
                try
                {
                    // Same host and port as the HTTP client, with the poll path and the
                    // rws_subscription subprotocol.
                    var url = "wss://" + _httpClient.BaseAddress.Authority + "/poll";
                    var ws = new WebSocket(url, "rws_subscription");
                    // The two session cookies from earlier HTTP requests are copied onto the
                    // socket so the server ties it to the same login session.
                    var cookie = _cookies.GetCookies(_httpClient.BaseAddress)["ABBCX"];
                    var sesCookie = _cookies.GetCookies(_httpClient.BaseAddress)["-http-session-"];

                    ws.SetCookie(new WebSocketSharp.Net.Cookie(cookie.Name, cookie.Value));
                    ws.SetCookie(new WebSocketSharp.Net.Cookie(sesCookie.Name, sesCookie.Value));
                    // The false argument means the credentials are not sent preemptively, only
                    // when the server asks for them.
                    ws.SetCredentials(_creds.UserName, _creds.Password, false);
                    ws.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls11 | SslProtocols.Tls12;
                    // Handlers are attached before Connect; frames arriving before the field is
                    // assigned are dropped by the null check in OnTextData and OnBinaryData.
                    ws.OnMessage += (s, e) =>
                    {
                        if (e.IsText)
                        {
                            OnTextData(e.Data);
                        }
                        else if (e.IsBinary)
                        {
                            OnBinaryData(e.RawData);
                        }
                    };
                    ws.OnError += (s, e) =>
                    {
                        Log("ERROR: " + e.Message);
                    };
                    ws.OnClose += (s, e) =>
                    {
                        Log("ONCLOSE");
                        // Only an unexpected close is reported, because Disconnect has already
                        // cleared the field.
                        if (_subscriptionWebSocket != null)
                            WebSocketClosed?.Invoke(this, EventArgs.Empty);
                    };
                    ws.Log.Level = WebSocketSharp.LogLevel.Error;
                    ws.Log.Output = (d, s) =>
                    {
                        Log($"WS-SHARP: {d.Level} {d.Caller} {d.Message}");
                    };

                    Log("Connecting websocket " + url);
                    ws.Connect();
                    // The state is checked after Connect, and a socket that is not open becomes an
                    // exception handled below.
                    if (ws.ReadyState != WebSocketState.Open)
                        throw new InvalidOperationException("Websocket connect failed: " + url);
                    Log("Connected websocket " + url);

                    // Start ping pong keep alive for websocket
                    RunPingLoop(ws);
                    
                    // Assign to the class property now we know the websocket is valid
                    _subscriptionWebSocket = ws;
                }
                catch (Exception ex)
                {
                    // Failures are reported to the host and swallowed, so the returned task
                    // completes normally and _subscriptionWebSocket stays null.
                    RobHostServices.OnInternalException(ex,true);
                }
            });
        }

        /// <summary>
        /// async void: the loop is started without being awaited and ends on its own, so exceptions
        /// must be handled inside because none can reach a caller.
        /// </summary>
        private async void RunPingLoop(WebSocket ws)
        {
            try
            {
                while (ws.ReadyState == WebSocketState.Open)
                {
                    // Ping returns true only when a pong came back.
                    bool pingRes = ws.Ping();
                    if (RobApiSettings.TraceCommands)
                    {
                        Log($"Ping: {(pingRes ? "OK":"FAIL")}");
                    }
                    // Exit ping loop if the ping fails
                    if (!pingRes)
                        return;
                    
                    // Started from the Task.Run body, which has no synchronization context, so
                    // each iteration continues on a thread-pool thread.
                    await Task.Delay(_pingFrequency);
                }
            }
            catch (Exception ex)
            {
                RobHostServices.OnInternalException(ex,true);
            }
        }

        private void OnBinaryData(byte[] data)
        {
            if (RobApiSettings.TraceCommands)
            {
                Log($"EVENT: binary data length = {data.Length}");
            }

            // Frames are dropped while no connected socket is recorded.
            if (_subscriptionWebSocket == null)
                return;

            BinaryDataReceived?.Invoke(this, new RwsBinaryDataReceivedEventArgs(data));
        }

        private void OnTextData(string data)
        {
            if (RobApiSettings.TraceCommands)
            {
                Log($"EVENT: data length = {data.Length}");
            }

            if (_subscriptionWebSocket == null)
                return;

            // Each frame is an XHTML document whose body holds a div with class state containing a
            // ul of li event items.
            var xml = XDocument.Parse(data);

            var list = xml.Root?.Element(_ns + "body")
                ?.Elements(_ns + "div").FirstOrDefault(e => (string) e.Attribute("class") == "state")?.Element(_ns + "ul");

            if (list != null)
            {
                foreach (var elem in list.Elements(_ns + "li"))
                {
                    IRwsResponseItem item = new RwsXmlResponseItem(elem);
                    // The resource path normally comes from the item's rel=self link; the class
                    // checks below supply a path for event kinds that have no such link.
                    var selfLink = elem.Elements(_ns + "a").FirstOrDefault(e => (string)e.Attribute("rel") == "self");
                    var resource = selfLink?.Attribute("href").Value;

                    if (resource == null && elem.Attribute("class").Value == "infostream-ev")
                    {
                        // Special kludge for infostream which does not have the most useful edata event structure
                        resource = "/rw/_istream";
                    }

                    if (resource == null && elem.Attribute("class").Value == "rap-ui-ev")
                    {
                        // Special kludge for UI instruction events
                        resource = "/rw/rapid/uiinstr;uievent";
                    }

                    if (resource == null && elem.Attribute("class").Value == "msh-resource-value")
                    {
                        // Special kludge for the mastership resource value
                        resource = "/rw/mastership/" + elem.Attribute("title").Value;
                    }

                    // Items with class user-rmmp-ev have no self link either and map to a fixed
                    // path.
                    if (resource == null && elem.Attribute("class").Value == "user-rmmp-ev")
                    {
                        resource = "/users/rmmp";
                    }

                    if (resource?.StartsWith("/rw/elog/0/") == true)
                    {
                        // Event log entry => revert to the old entry URL that does not have the ID:s
                        resource = "/rw/elog/0";
                    }

                    if (resource?.EndsWith("/data") == true && elem.Attribute("class").Value == "rap-value-ev")
                    {
                        // Special kludge for ;value events which come in as ^/data => need to turn back into:
                        // ^/data;value
                        resource += ";value";
                    }

                    if (RobApiSettings.TraceCommands)
                    {
                        Log($"EVENT ITEM: Resource={resource} {item}");
                    }

                    // Raised once per li item, with a null resource when neither a self link nor
                    // any class rule matched.
                    if (DataReceived != null)
                        DataReceived(this, new RwsDataReceivedEventArgs(resource, item));
                }
            }

            // The raw frame is logged only after all of its items were dispatched.
            if (RobApiSettings.TraceTraffic)
            {
                InternalLoggerHelper.AddToRobApiLog(data,false);
            }
        }

        /// <summary>
        /// Removes the local entry first, so the entry is gone even when the DELETE fails.
        /// </summary>
        public async Task Unsubscribe(string resource)
        {
            await _semaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                lock (_lock)
                {
                    _resourceToIdMap.Remove(resource);
                }

                // The resource is appended directly after the group id, so it must start with a
                // slash: group 12 and /rw/panel/ctrlstate give
                // /subscription/12/rw/panel/ctrlstate.
                string url = "/subscription/" + _subGroup + resource;

                var response = await _rwsClient.SendRequestRawAsync(
                    url,
                    "DELETE",
                    CancellationToken.None).ConfigureAwait(false);

                RwsHelper.ThrowOnError(response.Error, url + " - DELETE");
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Every trace line carries the socket id, so lines from several instances can be told
        /// apart.
        /// </summary>
        private void Log(string text)
        {
            if (RobApiSettings.TraceCommands)
            {
                InternalLoggerHelper.AddToRobApiLog($"RWS-WEBSOCKET-{_webSocketId}: {text}");
            }
        }
    }
}
