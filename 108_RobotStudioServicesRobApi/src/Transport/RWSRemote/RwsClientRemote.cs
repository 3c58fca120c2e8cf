/*
 * Implements the RWS client interface by relaying each request to a remote service over a shared
 * HttpClient, rather than talking to the controller directly. ConnectAsync posts the credentials
 * and system id once and stores the returned connection id. Every later call embeds the client id
 * and that connection id in a relay path such as Rws/{client}/{connection}/SendRequest, with the
 * real RWS URL, method and payload flags passed as query parameters. SendRequestAsync turns every
 * exception into an error response, while SendRequestRawAsync builds the error from the relay's
 * reply and lets transport exceptions reach the caller. DisposeAsync tells the relay to release
 * the connection.
 */
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.Transport.RWSRemote
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Runtime.Serialization.Json;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Threading.Tasks;
    using RobotStudio.Services.RobApi.Transport.RWS;
    
    internal class RwsClientRemote : IRwsClient
    {
        private string _clientId;
        /// <summary>
        /// Null until ConnectAsync succeeds; every other request puts it in the relay path.
        /// </summary>
        private string _connectionId;
        private string _systemId;
        private HttpClient _httpClient;
        private NetworkCredential _creds;
        private RobCommandLogger _cmdLogger;

        public RwsClientRemote(string clientId, HttpClient httpClient, NetworkCredential creds, string systemId,
            SynchronizationContext syncCtx, RobCommandLogger cmdLogger)
        {
            this._clientId = clientId;
            this._httpClient = httpClient;
            this._creds = creds;
            this._systemId = systemId;
            this._cmdLogger = cmdLogger;
        }

        internal HttpClient HttpClient
        {
            get { return _httpClient; }
        }

        internal string ConnectionId
        {
            get { return _connectionId; }
        }

        internal string ClientId
        {
            get { return _clientId; }
        }

        public async Task ConnectAsync()
        {
            try
            {
                // The user name and password are escaped so characters such as & or = inside them
                // can't split the query string.
                var url = "Rws/" + _clientId + "/Connect?systemId=" + _systemId
                          + "&userName=" + Uri.EscapeDataString(_creds.UserName)
                          + "&password=" + Uri.EscapeDataString(_creds.Password);
                string connId = await _httpClient.PostAsJsonAsync<string>(url).ConfigureAwait(false);
                // Set only after a successful reply, so a failed connect leaves the previous value
                // in place.
                _connectionId = connId;
            } catch (Exception ex)
            {
                // Failures are reported and rethrown, so the caller knows no connection id was
                // obtained.
                RobHostServices.OnInternalException(ex,true);
                throw;
            }
        }

        public async Task<IRwsResponse> SendRequestAsync(string relativeUrl, string method, string payload, CancellationToken ct, string apiVer, string contentType = null)
        {
            // The sequence number tags every log line of this request, so a request and its
            // response can be matched.
            int seqNo = _cmdLogger.LogRequest(new RobCommandLogger.RobLogCommandRequestRWS(method, relativeUrl, payload));

            try
            {
                // Decided before escaping, so an empty string still counts as a payload and is
                // sent as an empty body.
                var hasPayload = payload != null;

                // The RWS path travels as a query value, so it is fully escaped; /rw/panel becomes
                // %2Frw%2Fpanel.
                relativeUrl = Uri.EscapeDataString(relativeUrl);
                apiVer = Uri.EscapeDataString(apiVer);
                if (contentType != null)
                    contentType = Uri.EscapeDataString(contentType);

                StringContent content = hasPayload ? new StringContent(payload) : null;
                // A null contentType appears as an empty contentType= parameter.
                string url = "Rws/" + _clientId + "/" + _connectionId + "/SendRequest?url=" + relativeUrl + "&method=" + method +
                             $"&apiVer={apiVer}&contentType={contentType}&hasPayload={hasPayload}"; 

                // A using on null content is allowed and simply skips disposal; a real
                // StringContent is disposed once the reply has been handled.
                using (content)
                {
                    var rws = new RwsResponseRemote(await _httpClient.PostAsJsonAsync<TransportRwsResponse>(url, content, ct).ConfigureAwait(false));

                    if (RobApiSettings.TraceCommands)
                    {
                        if (rws.Error != null)
                        {
                            InternalLoggerHelper.AddToRobApiLog($"[RWS-{seqNo}] RESPONSE-ERROR {rws.Error.HttpStatusCode} {rws.Error.Message}");
                        }
                        else
                        {
                            string streamData = "";
                            // Contents are logged only for one item with no sub-items and at most
                            // five data entries, keeping traces short.
                            if (rws.Items.Count == 1 && rws.Items[0].SubItems == null && rws.Items[0].Data.Count <= 5)
                            {
                                // Single response item of small size => try to print the whole contents
                                streamData = string.Join(",",
                                    rws.Items[0].Data.Select(kv => $"{kv.Key}={kv.Value}"));
                            }
                            InternalLoggerHelper.AddToRobApiLog($"[RWS-{seqNo}] RESPONSE {streamData}");
                        }
                    }

                    return rws;
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException tce)
            {
                // Not really an exception... Not sure what an appropriate response is here but I think
                // it makes sence to fail the command request with a timeout
                var timeoutResponse = new RwsResponseRemote(new RwsErrorRemote(HttpStatusCode.RequestTimeout, (RobHResult)uint.MaxValue, tce.Message));
                InternalLoggerHelper.AddToRobApiLog($"[RWS-{seqNo}] REQUEST-TIMEOUT {tce.Message}");
                // Callers receive a RequestTimeout error response instead of the exception.
                return timeoutResponse;

            }
            catch (Exception ex)
            {
                // An HttpRequestException is only logged; any other exception is also reported to
                // the host.
                if (!(ex is HttpRequestException))
                    RobHostServices.OnInternalException(ex,false);
                InternalLoggerHelper.AddToRobApiLog($"[RWS-{seqNo}] RESPONSE-EXCEPTION {ex.GetType().Name} {ex.Message}");
                InternalLoggerHelper.AddToRobApiLog(ex.StackTrace);
                // Walks the whole inner-exception chain, logging each level.
                while (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                    InternalLoggerHelper.AddToRobApiLog($"[RWS-{seqNo}] RESPONSE-INNEREXCEPTION {ex.GetType().Name} {ex.Message}");
                }
                // default(HttpStatusCode) is 0, a value no real HTTP reply carries, so callers can
                // tell a transport failure from a server error.
                return new RwsResponseRemote(new RwsErrorRemote(default(HttpStatusCode), (RobHResult)uint.MaxValue, ex.Message));
            }
        }

        public async Task<IRwsResponseRaw> SendRequestRawAsync(string relativeUrl, string method, HttpContent content, CancellationToken ct)
        {
            int seqNo = _cmdLogger.LogRequest(new RobCommandLogger.RobLogCommandRequestRWS(method, relativeUrl, null));

            bool hasStringPayload = content is StringContent;
            // Any non-null content that isn't StringContent, such as ByteArrayContent, is flagged
            // as a byte payload.
            bool hasByteArrayPayload = !(content is null) && !hasStringPayload;

            string url = "Rws/" + _clientId + "/" + _connectionId + "/SendRequestRaw?url=" + Uri.EscapeDataString(relativeUrl) + "&method=" + method +
                         $"&hasStringPayload={hasStringPayload}&hasByteArrayPayload={hasByteArrayPayload}"; 

            // Disposing the message also disposes its content, so the caller's content object
            // can't be reused after this call.
            using (var msg = new HttpRequestMessage(HttpMethod.Post, url))
            {
                msg.Content = content;
                if (content != null)
                {
                    // Both payload kinds are labelled octet-stream on the caller's content object;
                    // the flags in the URL tell the relay what the body is.
                    msg.Content.Headers.ContentType =
                        new MediaTypeHeaderValue("application/octet-stream");
                }

                // There is no try/catch here, so network failures and cancellation reach the
                // caller as exceptions.
                var responseMsg = await _httpClient.SendAsync(msg, ct).ConfigureAwait(false);

                var rawResponse = new RwsResponseRaw(responseMsg);
                
                // A missing Content-Length counts as 0, which selects the bare status-code error
                // below.
                long contentLength = responseMsg.Content?.Headers?.ContentLength ?? 0;
                
                if (!responseMsg.IsSuccessStatusCode)
                {
                    // RWS doesn't necessarily include an error code, only if not in a WebAPI request
                    if (contentLength > 0)
                    {
                        // A non-empty error body is read as JSON into a TransportRwsError and
                        // copied into the response error.
                        DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(TransportRwsError));

                        using (var strm = await responseMsg.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        {
                            TransportRwsError rwsError = (TransportRwsError) ser.ReadObject(strm);
                            rawResponse.Error = new RwsErrorRemote(rwsError);
                        }
                    }
                    else
                    {
                        // uint.MaxValue marks an unknown error code, the same value the other
                        // error paths of this class use.
                        rawResponse.Error = new RwsErrorRemote(responseMsg.StatusCode, (RobHResult)uint.MaxValue, "");
                    }
                }

                if (RobApiSettings.TraceCommands)
                {
                    if (rawResponse.Error != null)
                    {
                        InternalLoggerHelper.AddToRobApiLog($"[RWS-{seqNo}] RESPONSE-ERROR {responseMsg.StatusCode} Length={contentLength} {rawResponse.Error.Message}");
                    }
                    else if (contentLength > 0)
                    {
                        InternalLoggerHelper.AddToRobApiLog($"[RWS-{seqNo}] RESPONSE {responseMsg.StatusCode} Length={contentLength}");
                    }
                    else
                    {
                        InternalLoggerHelper.AddToRobApiLog($"[RWS-{seqNo}] RESPONSE-EMPTY {responseMsg.StatusCode}");
                    }
                }

                return rawResponse;
            }
        }

        /// <summary>
        /// Returns null when the relay answers 404 through BadHttpResponseException; any other
        /// failure propagates, and the cookie name is escaped as a query value.
        /// </summary>
        public async Task<string> TryGetCookieValue(string cookieName)
        {
            string url = "Rws/" + _clientId + "/" + _connectionId + "/GetCookie?cookieName=" + Uri.EscapeDataString(cookieName);
            try
            {
                var cookieValue = await _httpClient.PostAsJsonAsync<string>(url).ConfigureAwait(false);
                return cookieValue;
            }
            catch (BadHttpResponseException ex)
            {
                // Not found
                if (ex.StatusCode == 404)
                    return null;
                else
                    throw;
            }
        }

        /// <summary>
        /// Only notifies the relay; the HttpClient passed to the constructor is left open for its
        /// owner.
        /// </summary>
        public Task DisposeAsync()
        {
            string url = "Rws/" + _clientId + "/" + _connectionId + "/Dispose";
            return _httpClient.PostAsJsonAsync(url);
        }
    }
}
