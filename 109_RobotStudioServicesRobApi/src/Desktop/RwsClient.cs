/*
 * Sends HTTP requests to an RWS server over one cookie-keeping HttpClient and turns the replies
 * into response objects. SendRequestAsync gets a response object from the subclass's
 * CreateResponse, adds versioned headers and follows next-page links, letting the response parse
 * each body into items; SendRequestRawAsync returns the reply unparsed. A semaphore with one slot
 * makes every request, with all its pages, wait for the previous one on the same client.
 * SendRequestAsync reports most failures through the response's Error rather than throwing.
 */
using RobotStudio.Services.RobApi.Internal;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using System;
using System.Text;
using System.Net.Http;
using System.Linq;
using System.Xml.Linq;

namespace RobotStudio.Services.RobApi.Desktop
{
    internal abstract class RwsClient : IRwsClient, IDisposable
    {
        /// <summary>
        /// Runs once before the class is first used. The setting is process-wide, and OR-ing adds
        /// TLS 1.2 while keeping the protocols already enabled.
        /// </summary>
        static RwsClient()
        {
            // include Tls 1.2
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
        }
        #region Creation / Disposal
        /// <summary>
        /// The handler's cookie container is kept as _cookies so TryGetCookieValue can read cookies
        /// the server sets, and the credentials answer the server's authentication challenges.
        /// </summary>
        public RwsClient(string url, NetworkCredential creds, SynchronizationContext syncCtx, RobCommandLogger cmdLogger)
        {
            var handler = new HttpClientHandler();
            handler.CookieContainer = new CookieContainer();
            handler.UseCookies = true;
            handler.Credentials = creds;
            handler.UseProxy = false;
            handler.ServerCertificateCustomValidationCallback = ValidateServerCertificate; // Ignore certificate errors - typically self-signed

            _httpClient = new HttpClient(handler);
            // Every request URL is relative to this base address, which also keys the cookie
            // lookup.
            _httpClient.BaseAddress = new Uri(url);
            _httpClient.DefaultRequestHeaders.ExpectContinue = false; // Known to cause corrupt PUTs if true
            _creds = creds;
            _url = url;
            // SendRequestAsync and SendRequestRawAsync both take this single slot, so they also
            // wait on each other.
            _semaphore = new SemaphoreSlim(1);
            _cookies = handler.CookieContainer;
            _cmdLogger = cmdLogger;
            if (RobApiSettings.TraceCommands)
                InternalLoggerHelper.AddToRobApiLog("Created RwsClient for " + url);
        }

        bool ValidateServerCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return true;
        }

        /// <summary>
        /// The null field is how SendRequestAsync detects disposal; a second Dispose call does
        /// nothing more.
        /// </summary>
        public void Dispose()
        {
            _httpClient?.Dispose();
            _httpClient = null;
        }

        #endregion

        #region Internals for other parts of library

        internal HttpClient HttpClient => _httpClient;
        internal NetworkCredential Creds => _creds;
        internal CookieContainer Cookies => _cookies;

        #endregion

        #region Public API

        /// <summary>
        /// A disposed client or an invalid method string throws here. HTTP errors, send and parse
        /// failures, cancellation and a payload on a body-less method all come back as Error on the
        /// returned response, which keeps the items parsed before the failure.
        /// </summary>
        public async Task<IRwsResponse> SendRequestAsync(string relativeUrl, string methodStr, string payload, CancellationToken ct,
            string apiVer, string contentType = null)
        {
            if (_httpClient == null) // Here to merely check if disposed
                throw new ObjectDisposedException("RwsClient");

            var method = new HttpMethod(methodStr);

            // Don't allow multiple requests to execute simultaneously on the same client
            await _semaphore.WaitAsync().ConfigureAwait(false);

            var rwsResponse = CreateResponse();
            try
            {
                string url = relativeUrl;

                // JSON is requested with a query parameter on the first URL only, e.g. "/users"
                // becomes "/users?json=1" and "/x?a=1" becomes "/x?a=1&json=1"; next links are
                // used exactly as the server sends them.
                if (rwsResponse.IsJson)
                {
                    if (url.Contains("?"))
                        url += "&json=1";
                    else
                        url += "?json=1";
                }

                // Each pass sends one page; url becomes the next link or null, and every error
                // path sets it to null.
                while (url != null)
                {
                    // Checked only between pages; the exception is caught by the outer handler and
                    // ends as Error.
                    if (ct.IsCancellationRequested)
                        throw new OperationCanceledException();

                    // The sequence number tags this page's trace lines, and each page is logged
                    // with the original payload.
                    int seqNo = _cmdLogger.LogRequest(new RobCommandLogger.RobLogCommandRequestRWS(methodStr, url, payload));

                    var req = new HttpRequestMessage(method, url);

                    if (method == HttpMethod.Post || method == HttpMethod.Put)
                    {
                        // OK to have no payload for POST - effectively empty content-length
                        req.Content = new StringContent(payload ?? "", Encoding.UTF8);
                        // StringContent adds its own Content-Type, so it is removed before the
                        // versioned one is added, e.g. apiVer "2.0" gives
                        // "application/x-www-form-urlencoded;v=2.0".
                        req.Content.Headers.Remove("Content-Type");
                        // Version is handled in Accept header, but specified here
                        string contentTypeToUse = contentType ?? "application/x-www-form-urlencoded";
                        req.Content.Headers.Add("Content-Type", $"{contentTypeToUse};v={apiVer}");
                    }
                    else if (payload != null)
                        throw new ArgumentException("payload");

                    req.Headers.Remove("Accept");
                    req.Headers.Add("Accept", $"application/xhtml+xml;v={apiVer}");

                    try
                    {
                        var responseMsg = await _httpClient.SendAsync(req, ct).ConfigureAwait(false);
                        // A reply without a Content-Length header counts as length 0 and is
                        // handled as empty, without parsing.
                        long contentLength = responseMsg.Content?.Headers.ContentLength ?? 0;
                        if (responseMsg.IsSuccessStatusCode)
                        {
                            // For 201 and 202 replies, the Location header value is kept on the
                            // response.
                            if (responseMsg.StatusCode == HttpStatusCode.Accepted || responseMsg.StatusCode == HttpStatusCode.Created)
                                rwsResponse.Location = responseMsg.Headers.Location?.ToString();
                            // A 204 or a zero-length body adds no items and ends paging.
                            if (responseMsg.StatusCode != HttpStatusCode.NoContent && contentLength > 0)
                            {
                                string responseText = await responseMsg.Content.ReadAsStringAsync().ConfigureAwait(false);
                                string newUrl;
                                // Parsing appends this page's items to rwsResponse; a parse
                                // exception goes to the catch below and becomes Error.
                                rwsResponse.ParseResponseText(responseText, out newUrl);
                                // Next links are ignored for these two resources, so only their
                                // first page is fetched.
                                if (relativeUrl == "/users" || relativeUrl == "/users/roles")
                                {
                                    newUrl = null;
                                }

                                if (newUrl != null)
                                {
                                    if (RobApiSettings.TraceCommands)
                                        InternalLoggerHelper.AddToRobApiLog($"[RWS-{seqNo}] RESPONSE-PARTIAL {responseMsg.StatusCode} Length={contentLength}");
                                    url = newUrl;
                                }
                                else
                                {
                                    if (RobApiSettings.TraceCommands)
                                    {
                                        // some summary information will be useful when debugging multiple or noisy requests in parallel
                                        string summary = "";
                                        // A summary is built only for a single item with null
                                        // SubItems and at most five values, e.g. values a=1 and
                                        // b=2 log "a=1,b=2". JSON items have an empty, not null,
                                        // SubItems list, so they never get one.
                                        if (rwsResponse.Items.Count == 1 && rwsResponse.Items[0].SubItems == null && rwsResponse.Items[0].Data.Count <= 5)
                                        {
                                            summary = string.Join(",", rwsResponse.Items[0].Data.Select(kv => $"{kv.Key}={kv.Value}"));
                                        }
                                        InternalLoggerHelper.AddToRobApiLog($"[RWS-{seqNo}] RESPONSE {responseMsg.StatusCode} Length={contentLength} {summary}");
                                    }
                                    url = null;
                                }
                                // XML bodies are re-indented for the log; if that parse fails, the
                                // raw text is logged instead.
                                if (RobApiSettings.TraceTraffic)
                                {
                                    if (responseText.StartsWith("<?xml"))
                                    {
                                        try
                                        {
                                            responseText = XDocument.Parse(responseText).ToString();
                                        }
                                        catch
                                        {
                                            // ignore
                                        }
                                    }
                                    InternalLoggerHelper.AddToRobApiLog(responseText, writeToOutputWindow: false);
                                }
                            }
                            else
                            {
                                if (RobApiSettings.TraceCommands)
                                    InternalLoggerHelper.AddToRobApiLog($"[RWS-{seqNo}] RESPONSE-EMPTY {responseMsg.StatusCode}");
                                url = null;
                            }
                        }
                        else
                        {
                            url = null;

                            // A 404 counts as no error only when earlier pages of this same
                            // request already added items; a 404 on the first page still sets
                            // Error.
                            if (rwsResponse.Items.Count > 0 && responseMsg.StatusCode == HttpStatusCode.NotFound)
                            {
                                // suppress in this case (no error)
                                // RAPID API does this for get_task_routine for example to say "no routine selected"
                                // so it's not using the normal 200 = success / no data pattern
                            }
                            else
                            {
                                if (contentLength > 0)
                                {
                                    string errText = await responseMsg.Content.ReadAsStringAsync();
                                    rwsResponse.Error = new RwsXmlError(responseMsg.StatusCode, errText);
                                }
                                else
                                    rwsResponse.Error = new RwsXmlError(responseMsg.StatusCode, null);
                            }
                            if (RobApiSettings.TraceCommands)
                                InternalLoggerHelper.AddToRobApiLog($"[RWS-{seqNo}] RESPONSE-ERROR {responseMsg.StatusCode} Length={contentLength} {rwsResponse?.Error?.Message}");
                        }
                    }
                    catch (Exception e)
                    {
                        // Send failures, including cancellation through ct, and parse failures end
                        // paging and become an Error with status 0 and the exception message. The
                        // exception chain is logged, not rethrown.
                        url = null;
                        RobHostServices.OnInternalException(e, false);
                        rwsResponse.Error = new RwsXmlError(0, e.Message);
                        InternalLoggerHelper.AddToRobApiLog($"[RWS-{seqNo}] RESPONSE-EXCEPTION {e.GetType().Name} {e.Message}");
                        InternalLoggerHelper.AddToRobApiLog(e.StackTrace);
                        while (e.InnerException != null) // no such thing as Aggregate exception with Http - gets unpacked for us
                        {
                            e = e.InnerException;
                            InternalLoggerHelper.AddToRobApiLog($"[RWS-{seqNo}] RESPONSE-INNEREXCEPTION {e.GetType().Name} {e.Message}");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Catches what is thrown outside the send, such as the cancellation check or a
                // rejected payload, and turns it into an Error with status 0.
                RobHostServices.OnInternalException(e, false);
                rwsResponse.Error = new RwsXmlError(0, e.Message);
            }
            finally
            {
                // Runs on every exit from the try, so a failed request does not block later ones.
                _semaphore.Release();
            }

            return rwsResponse;
        }


        /// <summary>
        /// Unlike SendRequestAsync, argument errors and send failures propagate here as exceptions,
        /// and the body is not parsed.
        /// </summary>
        public async Task<IRwsResponseRaw> SendRequestRawAsync(string relativeUrl, string methodStr, string payload, byte[] rawRequestContent,
            CancellationToken ct)
        {
            var msgContent = BuildMessageContent(methodStr, payload, rawRequestContent);            
            return await SendRequestRawAsync(relativeUrl, methodStr, msgContent, ct).ConfigureAwait(false);
        }

        public async Task<IRwsResponseRaw> SendRequestRawAsync(string relativeUrl, string methodStr, HttpContent content, CancellationToken ct)
        {
            var req = BuildMessageContentHeader(relativeUrl, methodStr, content);
            try
            {
                await _semaphore.WaitAsync().ConfigureAwait(false);

                int seqNo = _cmdLogger.LogRequest(new RobCommandLogger.RobLogCommandRequestRWS(methodStr, relativeUrl, null));
                var responseMsg = await _httpClient.SendAsync(req, ct).ConfigureAwait(false);

                var rwsResponse = new RwsResponseRaw(responseMsg);
                long contentLength = responseMsg.Content?.Headers?.ContentLength ?? 0;
                if (!responseMsg.IsSuccessStatusCode)
                {
                    // The error body is read only when its length is known and positive; otherwise
                    // Error gets an empty string.
                    string errText = (responseMsg.Content.Headers.ContentLength ?? 0) > 0
                        ? await responseMsg.Content.ReadAsStringAsync().ConfigureAwait(false)
                        : "";
                    rwsResponse.Error = new RwsXmlError(responseMsg.StatusCode, errText);
                    if (RobApiSettings.TraceCommands)
                        InternalLoggerHelper.AddToRobApiLog($"[RWS-{seqNo}] RESPONSE-ERROR {responseMsg.StatusCode} Length={contentLength} {rwsResponse.Error.Message}");
                }
                else if (contentLength > 0)
                {
                    if (RobApiSettings.TraceCommands)
                        InternalLoggerHelper.AddToRobApiLog($"[RWS-{seqNo}] RESPONSE {responseMsg.StatusCode} Length={contentLength}");
                }
                else
                {
                    if (RobApiSettings.TraceCommands) 
                        InternalLoggerHelper.AddToRobApiLog($"[RWS-{seqNo}] RESPONSE-EMPTY {responseMsg.StatusCode}");
                }
                return rwsResponse;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Headers here always use API version 2.0. A StringContent on POST or PUT gets the
        /// form-encoded type, and a ByteArrayContent on PUT gets octet-stream. Everything else goes
        /// by method, so a byte body on POST is typed as form-encoded, and only GET, DELETE and
        /// HEAD get an XHTML Accept header.
        /// </summary>
        private HttpRequestMessage BuildMessageContentHeader(string relativeUrl, string methodStr, HttpContent payload)
        {
            var method = new HttpMethod(methodStr);
     
            var req = new HttpRequestMessage(method, relativeUrl);            
            req.Content = payload;

            if (req.Content is StringContent && (method == HttpMethod.Post || method == HttpMethod.Put))
            {
                req.Content.Headers.Remove("Content-Type");
                req.Content.Headers.Add("Content-Type", "application/x-www-form-urlencoded;v=2.0");
            }
            else if (req.Content is ByteArrayContent && method == HttpMethod.Put)
            {
                req.Content.Headers.Remove("Content-Type");
                req.Content.Headers.Add("Content-Type", "application/octet-stream;v=2.0");
            }
            else
            {
                // A missing body on PUT or POST becomes an empty byte array, so that a
                // Content-Type header can be set on it.
                if (req.Content == null && (method == HttpMethod.Put || method == HttpMethod.Post))
                    req.Content = new ByteArrayContent(new byte[0]);
                if (method == HttpMethod.Put)
                {
                    req.Content.Headers.Remove("Content-Type");
                    req.Content.Headers.Add("Content-Type", "application/octet-stream;v=2.0");
                }
                else if (method == HttpMethod.Post)
                {
                    req.Content.Headers.Remove("Content-Type");
                    req.Content.Headers.Add("Content-Type", "application/x-www-form-urlencoded;v=2.0");
                }
                else if (method == HttpMethod.Delete || method == HttpMethod.Get)
                {
                    req.Headers.Remove("Accept");
                    req.Headers.Add("Accept", "application/xhtml+xml;v=2.0");
                }
                else if (method == HttpMethod.Head)
                {
                    req.Headers.Remove("Accept");
                    req.Headers.Add("Accept", "application/xhtml+xml;v=2.0");
                }
            }
            
            return req;

        }


        /// <summary>
        /// An empty string counts as no payload. A non-empty payload becomes UTF-8 text, accepted
        /// only on POST or PUT and never together with raw bytes. Raw bytes alone are used for any
        /// method; with neither, the request has no body.
        /// </summary>
        private HttpContent BuildMessageContent(string methodStr, string payload, byte[] rawRequestContent)
        {
            var method = new HttpMethod(methodStr);
            HttpContent content;
            if (!string.IsNullOrEmpty(payload))
            {
                if (rawRequestContent != null)
                    throw new ArgumentException("rawRequestContent");
                if (method == HttpMethod.Post || method == HttpMethod.Put)
                {
                    content = new StringContent(payload, Encoding.UTF8);
                }
                else
                    throw new ArgumentException("payload");
            }
            else if (rawRequestContent != null)
            {
                content = new ByteArrayContent(rawRequestContent);
            }
            else
                content = null;

            return content;
        }

        /// <summary>
        /// Returns true only when GET / comes back with a success status; any exception, including
        /// one from a disposed client, gives false.
        /// </summary>
        public async Task<bool> TestConnection()
        {
            try
            {
                var resp = await SendRequestRawAsync("/", "GET", (string)null, null, CancellationToken.None).ConfigureAwait(false);
                return resp.Error == null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Searches only the cookies stored for the base address, matching the name exactly and
        /// taking the first. It reads BaseAddress from the HttpClient, so it needs a client that
        /// has not been disposed.
        /// </summary>
        public bool TryGetCookieValue(string cookieName, out string value)
        {
            var cookie = _cookies.GetCookies(_httpClient.BaseAddress).Cast<Cookie>().FirstOrDefault(c => c.Name.Equals(cookieName));
            value = cookie?.Value;
            return cookie != null;
        }

        #endregion

        /// <summary>
        /// Called once per SendRequestAsync call; the type returned decides the parse format and
        /// whether json=1 is appended.
        /// </summary>
        protected abstract RwsResponseBase CreateResponse();

        private HttpClient _httpClient;
        private NetworkCredential _creds;
        private string _url;
        private SemaphoreSlim _semaphore;
        private CookieContainer _cookies;
        private RobCommandLogger _cmdLogger;
    }
}
