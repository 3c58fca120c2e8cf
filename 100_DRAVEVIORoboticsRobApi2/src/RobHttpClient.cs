/*
 * Sends HTTP requests over one HttpClient that is set up with network credentials, no proxy, a
 * five-second timeout and a shared cookie container, so cookies from earlier responses go out with
 * later requests. Most request methods first take a one-slot semaphore and release it in a finally
 * block, so their requests run one at a time. POST and PUT pick the body format from the runtime
 * type of the HttpRequest entity, and return null when the entity has no supported type. Dispose
 * frees the semaphore, client and handler once and then sets those fields to null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2 {
    class RobHttpClient : IRobHttpClient, IDisposable {
        /// <summary>
        /// Set by Dispose so that a second call does nothing.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// The constructor replaces this client with one built on the configured handler.
        /// </summary>
        private HttpClient _httpClient = new HttpClient();
        /// <summary>
        /// The handler is given this container, so cookies the server sets are kept across requests
        /// and can be read back through GetCookies.
        /// </summary>
        private CookieContainer _cookieContainer = new CookieContainer();
        private HttpClientHandler _httpClientHandler = new HttpClientHandler();
        /// <summary>
        /// An initial and maximum count of 1 makes this an async lock that admits one guarded
        /// request at a time.
        /// </summary>
        private SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// The domain defaults to empty, and the handler uses the credentials when a server asks
        /// for authentication.
        /// </summary>
        public RobHttpClient(string username, string password, string domain = "") {
            // Turns the proxy off so requests go straight to the target host.
            this._httpClientHandler.UseProxy = false;
            this._httpClientHandler.Credentials = new NetworkCredential(username, password, domain);
            this._httpClientHandler.CookieContainer = this._cookieContainer;
            this._httpClient = new HttpClient(this._httpClientHandler);
            // A request that runs past five seconds is cancelled by HttpClient, and the awaiting
            // caller gets an exception instead of a response.
            this._httpClient.Timeout = new TimeSpan(0, 0, 5);
        }

        /// <summary>
        /// Returns the cookies that the shared container would send with a request to this URI.
        /// </summary>
        public CookieCollection GetCookies(Uri uri) {
            return this._cookieContainer.GetCookies(uri);
        }
        
        public async Task<HttpResponseMessage> DoGet(string uri) {
            try {
                await this._semaphore.WaitAsync();
                HttpResponseMessage response = await this._httpClient.GetAsync(uri);
                // Throws HttpRequestException on a non-2xx status and otherwise returns the same
                // response, so callers only get successful responses back.
                return response.EnsureSuccessStatusCode();
            } finally {
                this._semaphore.Release();
            }
        }

        public async Task<HttpResponseMessage> DoGet(string uri, CancellationToken ct) {
            try {
                await this._semaphore.WaitAsync();
                // The token goes to GetAsync, so cancelling it stops the request and makes the
                // await throw.
                HttpResponseMessage response = await this._httpClient.GetAsync(uri, ct);
                return response.EnsureSuccessStatusCode();
            } finally {
                this._semaphore.Release();
            }
        }

        /// <summary>
        /// Chooses the body encoding from the runtime type of GetEntity(), and sends the POST only
        /// for the three types below.
        /// </summary>
        public async Task<HttpResponseMessage> DoPost(HttpRequest request) {
            try {
                await this._semaphore.WaitAsync();
                HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, request.GetURI());
                if (request.GetEntity() is Dictionary<string, string>) {
                    Dictionary<string, string> contents = (request.GetEntity() as Dictionary<string, string>);
                    // FormUrlEncodedContent turns the pairs into a form body, for example
                    // {"a":"1","b":"x y"} becomes a=1&b=x+y.
                    httpRequestMessage.Content = new FormUrlEncodedContent(contents);
                    HttpContent content = httpRequestMessage.Content;
                    return await this._httpClient.PostAsync(request.GetURI(), content);
                } else if (request.GetEntity() is String) {
                    string contents = (request.GetEntity() as String);
                    // The string is sent as UTF-8 with a form-urlencoded content type and is not
                    // escaped here, so the caller must pass an already encoded string.
                    httpRequestMessage.Content = new StringContent(contents, Encoding.UTF8, "application/x-www-form-urlencoded");
                    HttpContent content = httpRequestMessage.Content;
                    return await this._httpClient.PostAsync(request.GetURI(), content);
                } else if (request.GetEntity() is Stream) {
                    Stream stream = (request.GetEntity() as Stream);
                    // StreamContent reads the stream from its current position while the request
                    // is being sent.
                    StreamContent streamContent = new StreamContent(stream);
                    return await this._httpClient.PostAsync(request.GetURI(), streamContent);
                } else {
                    // Any other entity, including null, sends nothing and returns null, so callers
                    // have to check for null.
                    return null;
                }
            } finally {
                this._semaphore.Release();
            }
        }

        /// <summary>
        /// Accepts only a string or a Stream body, and a Dictionary entity falls through to the
        /// null result.
        /// </summary>
        public async Task<HttpResponseMessage> DoPut(HttpRequest request) {
            try {
                await this._semaphore.WaitAsync();
                HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Put, request.GetURI());
                if (request.GetEntity() is String) {
                    string contents = (request.GetEntity() as String);
                    httpRequestMessage.Content = new StringContent(contents, Encoding.UTF8, "application/x-www-form-urlencoded");
                    HttpContent content = httpRequestMessage.Content;
                    return await this._httpClient.PutAsync(request.GetURI(), content);
                } else if (request.GetEntity() is Stream) {
                    Stream stream = (request.GetEntity() as Stream);
                    StreamContent streamContent = new StreamContent(stream);
                    return await this._httpClient.PutAsync(request.GetURI(), streamContent);
                } else {
                    return null;
                }
            } finally {
                this._semaphore.Release();
            }
        }

        /// <summary>
        /// Builds the body the same way as the overload without a token, and also checks the status
        /// code on both branches.
        /// </summary>
        public async Task<HttpResponseMessage> DoPut(HttpRequest request, CancellationToken ct) {
            try {
                await this._semaphore.WaitAsync();
                HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Put, request.GetURI());
                if (request.GetEntity() is String) {
                    string contents = (request.GetEntity() as String);
                    httpRequestMessage.Content = new StringContent(contents, Encoding.UTF8, "application/x-www-form-urlencoded");
                    HttpContent content = httpRequestMessage.Content;
                    // Only this branch passes the token to PutAsync.
                    HttpResponseMessage response = await this._httpClient.PutAsync(request.GetURI(), content, ct);
                    return response.EnsureSuccessStatusCode();
                } else if (request.GetEntity() is Stream) {
                    Stream stream = (request.GetEntity() as Stream);
                    StreamContent streamContent = new StreamContent(stream);
                    HttpResponseMessage response = await this._httpClient.PutAsync(request.GetURI(), streamContent);
                    return response.EnsureSuccessStatusCode();
                } else {
                    return null;
                }
            } finally {
                this._semaphore.Release();
            }
        }

        public async Task<HttpResponseMessage> DoDelete(string uri) {
            try {
                await this._semaphore.WaitAsync();
                HttpResponseMessage response = await this._httpClient.DeleteAsync(uri);
                return response.EnsureSuccessStatusCode();
            } finally {
                this._semaphore.Release();
            }
        }

        /// <summary>
        /// HttpClient has no HEAD helper, so the request is built by hand and sent with SendAsync,
        /// and the response carries only headers.
        /// </summary>
        public async Task<HttpResponseMessage> DoHead(string uri) {
            try {
                await this._semaphore.WaitAsync();
                HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Head, uri);
                HttpResponseMessage response = await this._httpClient.SendAsync(httpRequestMessage);
                return response.EnsureSuccessStatusCode();
            } finally {
                this._semaphore.Release();
            }
        }

        public async Task<HttpResponseMessage> DoOption(string uri) {
            // Sends an OPTIONS request and applies the same status check as the other methods.
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Options, uri);
            HttpResponseMessage response = await this._httpClient.SendAsync(httpRequestMessage);
            return response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Managed objects are released only when disposing is true, and _disposed is set in both
        /// cases so the work runs just once.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (!this._disposed) {
                if (disposing) {
                    // Each field is set to null after disposal, so its null check skips it on any
                    // later pass.
                    if (this._semaphore != null) {
                        this._semaphore.Dispose();
                        this._semaphore = null;
                    }
                    if (this._httpClient != null) {
                        this._httpClient.Dispose();
                        this._httpClient = null;
                    }
                    if (this._httpClientHandler != null) {
                        this._httpClientHandler.Dispose();
                        this._httpClientHandler = null;
                    }
                }
                this._disposed = true;
            }
        }

        public void Dispose() {
            this.Dispose(true);
            // The object has already been cleaned up, so the garbage collector is told not to run
            // a finalizer for it.
            GC.SuppressFinalize(this);
        }
    }
}
