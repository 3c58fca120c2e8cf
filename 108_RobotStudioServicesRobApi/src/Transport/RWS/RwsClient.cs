/*
 * Sends HTTP requests to a controller's RWS endpoint through one HttpClient that carries the given
 * credentials and a shared cookie container, and turns each reply into a response object. A
 * semaphore with one slot lets only one request run at a time, and a paginated request holds it
 * for all its pages. SendRequestAsync fills the response type chosen by the subclass through
 * CreateResponse and follows "next" links until none remain. It reports HTTP failures, timeouts
 * and exceptions as an Error on the response instead of throwing. SendRequestRawAsync hands back
 * the unparsed reply, and DisposeAsync waits for the running request before it frees the client.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.Transport.RWS
{
    internal abstract class RwsClient : IRwsClient
    {
        internal const string Rws2VersionString = "2.0";

        private HttpClient _httpClient;
        private NetworkCredential _creds;
        private string _url;
        /// <summary>
        /// Has a capacity of one, so it works as a lock held for the whole of each send call,
        /// including every page of a paginated read; DisposeAsync takes it last and then disposes
        /// it.
        /// </summary>
        private SemaphoreSlim _semaphore;
        /// <summary>
        /// This is the same container the handler uses, so cookies the controller sets are sent on
        /// later requests and can be read back by TryGetCookieValue.
        /// </summary>
        private CookieContainer _cookies;
        /// <summary>
        /// Gives each request a sequence number, which tags the trace lines written for its reply.
        /// </summary>
        private RobCommandLogger _cmdLogger;

        internal HttpClient HttpClient => _httpClient;
        internal NetworkCredential Creds => _creds;

        internal CookieContainer Cookies => _cookies;

        /// <summary>
        /// The OR adds TLS 1.2 to the process-wide ServicePointManager protocols without removing
        /// any that are already enabled, and the static constructor runs once, before the first
        /// client is built.
        /// </summary>
        static RwsClient()
        {
            // make sure Tls 1.2 is supported so it can be used
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
        }

        public RwsClient(string url, NetworkCredential creds, SynchronizationContext syncCtx, RobCommandLogger cmdLogger)
        {
            HttpClientHandler handler = new HttpClientHandler()
            {
                CookieContainer = new CookieContainer(),
                UseCookies = true,
                Credentials = creds,
                UseProxy = false,  // by default Fiddler insists on proxying which doesn't work for local connections 
                ServerCertificateCustomValidationCallback = ValidateServerCertificate, // still need to ignore cert failures
            };

            // With ExpectContinue off, POST and PUT send their body at once instead of waiting for
            // a 100-Continue reply; when the Timeout from RobApiSettings runs out, the request
            // surfaces as a TaskCanceledException in SendRequestAsync.
            _httpClient = new HttpClient(handler)
            {
                BaseAddress = new Uri(url),
                DefaultRequestHeaders =
                {
                    ExpectContinue = false,
                },
                Timeout = RobApiSettings.RwsTimeout
            };
            _creds = creds;
            _url = url;
            _semaphore = new SemaphoreSlim(1);
            _cookies = handler.CookieContainer;
            _cmdLogger = cmdLogger;
            if (RobApiSettings.TraceCommands)
                InternalLoggerHelper.AddToRobApiLog("Created RwsClient for " + url);
        }

        private bool ValidateServerCertificate(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // We're not gonna validate whatever https certificates the controllers are shipping with for now
            return true;
        }

        /// <summary>
        /// A second call returns at once because _httpClient is already null. The field is cleared
        /// before the wait, so new send calls throw ObjectDisposedException while a call that
        /// already holds the semaphore finishes with its own copy of the client; only after that is
        /// the client disposed.
        /// </summary>
        public async Task DisposeAsync()
        {
            if (_httpClient == null)
                return;

            if (RobApiSettings.TraceCommands)
                InternalLoggerHelper.AddToRobApiLog("Disposing RwsClient for " + _url);

            var tmp = _httpClient;
            _httpClient = null;
            // make sure there's no outstanding call when disposing
            await _semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                tmp.Dispose();
            }
            finally
            {
                _semaphore.Dispose();
                _semaphore = null;
            }
            if (RobApiSettings.TraceCommands)
                InternalLoggerHelper.AddToRobApiLog("Disposed RwsClient for " + _url);
        }

        /// <summary>
        /// HttpClient opens connections on the first request, so no connect step is needed and this
        /// completes immediately.
        /// </summary>
        public Task ConnectAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The response type each subclass picks decides whether json=1 is added to the URL and how
        /// the reply text is parsed.
        /// </summary>
        protected abstract RwsResponseBase CreateResponse();

        /// <summary>
        /// apiVer goes into the Content-Type and Accept headers as a ";v=" parameter, and payload
        /// is allowed only for POST and PUT. Apart from ObjectDisposedException, failures come back
        /// as Error on the returned response rather than as exceptions.
        /// </summary>
        public async Task<IRwsResponse> SendRequestAsync(string relativeUrl, string methodStr, string payload, CancellationToken ct, string apiVer, string contentType = null)
        {
            if (_httpClient == null)
                throw new ObjectDisposedException(nameof(RwsClient));
            // The client is kept in a local because DisposeAsync sets the field to null before it
            // waits for the semaphore.
            var client = _httpClient;

            // The wait ignores ct, so cancellation is noticed only inside the loop, where it is
            // turned into an Error instead of an exception.
            await _semaphore.WaitAsync().ConfigureAwait(false);
            // Created under the lock; the items from every page pile up in this one object.
            var response = CreateResponse();
            try
            {
                var method = new HttpMethod(methodStr);
                string url = relativeUrl;
                // For example, "/rw/panel/opmode" becomes "/rw/panel/opmode?json=1", and
                // "/rw/iosystem/signals?start=0" becomes "/rw/iosystem/signals?start=0&json=1".
                if (response.IsJson)
                {
                    if (url.Contains("?"))
                        url += "&json=1";
                    else
                        url += "?json=1";
                }
                // Each pass sends one page. url becomes the reply's next link, or null to stop
                // after the last page or after any error.
                while (url != null)
                {
                    ct.ThrowIfCancellationRequested();

                    int reqSeqNo = _cmdLogger.LogRequest(new RobCommandLogger.RobLogCommandRequestRWS(methodStr, url, payload));

                    var msg = new HttpRequestMessage(method, url);
                    // Only POST and PUT carry a body, and a null payload is sent as an empty body.
                    if (method == HttpMethod.Post || method == HttpMethod.Put)
                    {
                        msg.Content = new StringContent(payload ?? "", Encoding.UTF8);
                        // StringContent sets its own text/plain Content-Type, which is removed
                        // first so that the added one is the only value; with apiVer "2.0" and no
                        // contentType the header reads "application/x-www-form-urlencoded;v=2.0".
                        msg.Content.Headers.Remove("Content-Type");
                        string cType = contentType ?? "application/x-www-form-urlencoded";
                        msg.Content.Headers.Add("Content-Type", cType + ";v=" + apiVer);
                    }
                    else if (payload != null)
                    {
                        // The message is disposed before the throw, and the ArgumentException is
                        // caught by the outer catch and returned as an Error with status 0.
                        msg.Dispose();
                        throw new ArgumentException(nameof(payload));
                    }
                    // The XHTML Accept header is sent with the requested version even when json=1
                    // is in the URL.
                    msg.Headers.Remove("Accept");
                    msg.Headers.Add("Accept", "application/xhtml+xml;v=" + apiVer);

                    try
                    {
                        var responseMsg = await client.SendAsync(msg, ct).ConfigureAwait(false);
                        string responseData = null;
                        // A reply without a Content-Length header counts as length 0 here, so its
                        // body is neither read nor parsed and the reply is handled as empty.
                        var contentLength = responseMsg.Content?.Headers.ContentLength ?? 0;
                        if (responseMsg.IsSuccessStatusCode)
                        {
                            // 202 and 201 replies give the address of the new or pending resource
                            // in the Location header, which is kept on the response for the
                            // caller.
                            if (responseMsg.StatusCode == HttpStatusCode.Accepted || responseMsg.StatusCode == HttpStatusCode.Created)
                            {
                                response.Location = responseMsg.Headers.Location?.ToString();
                            }
                            if (responseMsg.StatusCode != HttpStatusCode.NoContent && contentLength > 0)
                            {
                                responseData = await responseMsg.Content.ReadAsStringAsync().ConfigureAwait(false);
                                // Parsing adds this page's items to the response and yields the
                                // link to the next page, or null on the last page.
                                response.ParseResponseText(responseData, out string nextUrl);
                                // These two resources always end after one page, whatever next
                                // link the reply holds.
                                if (relativeUrl == "/users" || relativeUrl == "/users/roles")
                                    nextUrl = null; // This shouldn't be needed, but the 6.15 controller incorrectly returns a non-empty value for the "next" link
                                if (nextUrl != null)
                                {
                                    if (RobApiSettings.TraceCommands)
                                        InternalLoggerHelper.AddToRobApiLog($"[RWS-{reqSeqNo}] RESPONSE-PARTIAL {responseMsg.StatusCode} Length={contentLength}");
                                    // The next link is used as given, without adding json=1 again.
                                    url = nextUrl;
                                }
                                else
                                {
                                    if (RobApiSettings.TraceCommands)
                                    {
                                        string out1 = "";
                                        // The trace line lists the values inline only for a single
                                        // flat item with at most five values, for example
                                        // "name=DO1,lvalue=0".
                                        if (response.Items.Count == 1 && response.Items[0].SubItems == null && response.Items[0].Data.Count <= 5)
                                        {
                                            out1 = string.Join(",", response.Items[0].Data.Select(kv => $"{kv.Key}={kv.Value}"));
                                        }
                                        InternalLoggerHelper.AddToRobApiLog($"[RWS-{reqSeqNo}] RESPONSE {responseMsg.StatusCode} Length={contentLength} {out1}");
                                    }
                                    url = null;
                                }
                                if (RobApiSettings.TraceTraffic)
                                {
                                    var displayText = responseData;
                                    // XML text is re-indented for the trace, and if parsing fails
                                    // the raw text is logged instead.
                                    if (displayText.StartsWith("<?xml"))
                                    {
                                        try
                                        {
                                            displayText = XDocument.Parse(displayText).ToString();
                                        }
                                        catch // it's for debugging anyway
                                        {
                                        }
                                    }
                                    InternalLoggerHelper.AddToRobApiLog(displayText, false);
                                }
                            }
                            else
                            {                                
                                if (RobApiSettings.TraceCommands)
                                    InternalLoggerHelper.AddToRobApiLog($"[RWS-{reqSeqNo}] RESPONSE-EMPTY {responseMsg.StatusCode}");
                                url = null;
                            }                            
                        }
                        else
                        {
                            // Any failed status ends paging. A 404 that follows pages which
                            // already produced items sets no Error, so those items come back as a
                            // successful result; otherwise the body, when it has a length, becomes
                            // the error text.
                            url = null;

                            // controller returns no content if the resource doesn't exist.
                            // but exempt the RMMP resources where the savvy will fail to return/write the section/value.
                            if (response.Items.Count > 0 && responseMsg.StatusCode == HttpStatusCode.NotFound)
                            {
                            }
                            else if (contentLength > 0)
                            {
                                var responseBody = await responseMsg.Content.ReadAsStringAsync();
                                response.Error = new RwsXmlError(responseMsg.StatusCode, responseBody);
                            }
                            else
                            {
                                response.Error = new RwsXmlError(responseMsg.StatusCode, null);
                            }
                            
                            if (RobApiSettings.TraceCommands)
                                InternalLoggerHelper.AddToRobApiLog($"[RWS-{reqSeqNo}] RESPONSE-ERROR {responseMsg.StatusCode} Length={contentLength} {response?.Error?.Message}");
                        }
                    }
                    catch (TaskCanceledException ex)
                    {
                        // TaskCanceledException comes both from the HttpClient timeout and from a
                        // cancelled ct. Both are reported as a 408 RequestTimeout error, and this
                        // line is logged even when tracing is off.
                        url = null;
                        response.Error = new RwsXmlError(HttpStatusCode.RequestTimeout, ex.Message);
                        InternalLoggerHelper.AddToRobApiLog($"[RWS-{reqSeqNo}] REQUEST-TIMEOUT {ex.Message}");
                    }
                    catch (Exception ex)
                    {
                        url = null;

                        // An HttpRequestException, such as a refused connection, is only logged,
                        // while any other exception is also passed to the host's
                        // internal-exception handler; status 0 marks an error that had no HTTP
                        // reply.
                        if (!(ex is HttpRequestException))
                            RobHostServices.OnInternalException(ex, false);
                        
                        response.Error = new RwsXmlError((HttpStatusCode)0, ex.Message);
                        InternalLoggerHelper.AddToRobApiLog($"[RWS-{reqSeqNo}] RESPONSE-EXCEPTION {ex.GetType().Name} {ex.Message}");
                        InternalLoggerHelper.AddToRobApiLog(ex.StackTrace);
                        // Logs the whole chain of inner exceptions, where the underlying socket or
                        // TLS cause is usually found.
                        while (ex.InnerException != null)
                        {
                            ex = ex.InnerException;
                            InternalLoggerHelper.AddToRobApiLog($"[RWS-{reqSeqNo}] RESPONSE-INNEREXCEPTION {ex.GetType().Name} {ex.Message}");
                        }

                    }
                    finally
                    {
                        // The request message is disposed after every page, whatever the outcome.
                        msg.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached by cancellation at the top of the loop, by a payload given to a method
                // without a body, or by any failure while building the request; the caller gets an
                // Error with status 0 instead of an exception.
                RobHostServices.OnInternalException(ex, false);
                response.Error = new RwsXmlError((HttpStatusCode)0, ex.Message);
            }
            finally
            {
                // Released on every path, so a failed call does not block the next one.
                _semaphore.Release();
            }
            return response;
        }
        /// <summary>
        /// Unlike SendRequestAsync, this waits on the semaphore with ct, so cancellation can throw
        /// before the lock is taken, and exceptions from sending are not caught but reach the
        /// caller. The reply is handed unread to RwsResponseRaw so the caller can stream large
        /// bodies; only a failed status has its body read here, into Error.
        /// </summary>
        public async Task<IRwsResponseRaw> SendRequestRawAsync(string relativeUrl, string methodStr, HttpContent content, CancellationToken ct)
        {
            if (_httpClient == null)
                throw new ObjectDisposedException(nameof(RwsClient));
            var client = _httpClient;

            await _semaphore.WaitAsync(ct).ConfigureAwait(false);
            try
            {
                // The headers here are pinned to version 2.0, whatever version other calls use.
                var msg = BuildMessageContentHeader(relativeUrl, methodStr, content);

                int reqSeqNo = _cmdLogger.LogRequest(new RobCommandLogger.RobLogCommandRequestRWS(methodStr, relativeUrl, null));

                var responseMsg = await client.SendAsync(msg, ct).ConfigureAwait(false);
                RwsResponseRaw result = new RwsResponseRaw(responseMsg);
                var contentLength = responseMsg.Content?.Headers?.ContentLength ?? 0;
                if (!responseMsg.IsSuccessStatusCode)
                {
                    // The body is read as error text only when Content-Length is known and
                    // positive; otherwise the error text is empty.
                    var body = responseMsg.Content.Headers.ContentLength > 0 ? await responseMsg.Content.ReadAsStringAsync().ConfigureAwait(false) : "";
                    result.Error = new RwsXmlError(responseMsg.StatusCode, body);
                    if (RobApiSettings.TraceCommands)
                        InternalLoggerHelper.AddToRobApiLog($"[RWS-{reqSeqNo}] RESPONSE-ERROR {responseMsg.StatusCode} Length={contentLength} {result.Error.Message}");
                }
                else if (contentLength > 0)
                {
                    if (RobApiSettings.TraceCommands)
                        InternalLoggerHelper.AddToRobApiLog($"[RWS-{reqSeqNo}] RESPONSE {responseMsg.StatusCode} Length={contentLength}");
                }
                else
                {
                    if (RobApiSettings.TraceCommands)
                        InternalLoggerHelper.AddToRobApiLog($"[RWS-{reqSeqNo}] RESPONSE-EMPTY {responseMsg.StatusCode}");
                }

                return result;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Chooses headers by content type and method. StringContent on POST or PUT gets
        /// form-urlencoded, any other content on PUT gets octet-stream, and any other content on
        /// POST gets form-urlencoded. GET, DELETE and HEAD get an XHTML Accept header instead. All
        /// of them carry ";v=2.0".
        /// </summary>
        private HttpRequestMessage BuildMessageContentHeader(
        string relativeUrl,
        string methodStr,
        HttpContent payload)
                {
            var method = new HttpMethod(methodStr);
            var msg = new HttpRequestMessage(method, relativeUrl);
            msg.Content = payload;

            if (msg.Content is StringContent && (method == HttpMethod.Post || method == HttpMethod.Put))
            {
                msg.Content.Headers.Remove("Content-Type");
                msg.Content.Headers.Add("Content-Type", "application/x-www-form-urlencoded;v=2.0");
            }
            else if (msg.Content is ByteArrayContent && method == HttpMethod.Put)
            {
                msg.Content.Headers.Remove("Content-Type");
                msg.Content.Headers.Add("Content-Type", "application/octet-stream;v=2.0");
            }
            else if (method == HttpMethod.Put)
            {
                msg.Content.Headers.Remove("Content-Type");
                msg.Content.Headers.Add("Content-Type", "application/octet-stream;v=2.0");
            }
            else if (method == HttpMethod.Post)
            {
                msg.Content.Headers.Remove("Content-Type");
                msg.Content.Headers.Add("Content-Type", "application/x-www-form-urlencoded;v=2.0");
            }
            else if (method == HttpMethod.Delete || method == HttpMethod.Get)
            {
                msg.Headers.Remove("Accept");
                msg.Headers.Add("Accept", "application/xhtml+xml;v=2.0");
            }
            else if (method == HttpMethod.Head)
            {
                msg.Headers.Remove("Accept");
                msg.Headers.Add("Accept", "application/xhtml+xml;v=2.0");
            }

            return msg;
            }

        /// <summary>
        /// Finds a cookie the controller set for the base address by exact, case-sensitive name,
        /// and returns null when there is none; the task is already complete when it is returned.
        /// </summary>
        public Task<string> TryGetCookieValue(string cookieName)
        {
            var cookie = _cookies.GetCookies(_httpClient.BaseAddress).Cast<Cookie>().FirstOrDefault(c => c.Name.Equals(cookieName, StringComparison.Ordinal));
            return Task.FromResult(cookie?.Value);
        }
    }

}
