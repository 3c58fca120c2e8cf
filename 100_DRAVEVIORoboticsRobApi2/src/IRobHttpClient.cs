/*
 * Abstracts the HTTP calls made to a controller. Each verb method returns a response task, and one
 * GET and one PUT overload also take a cancellation token. Cookies held for a URI can be read back
 * through GetCookies. Implementations are IDisposable, so whoever obtains one must dispose it.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2
{
    internal interface IRobHttpClient : IDisposable
    {
        Task<HttpResponseMessage> DoDelete(string uri);

        Task<HttpResponseMessage> DoGet(string uri);

        Task<HttpResponseMessage> DoGet(string uri, CancellationToken ct);

        Task<HttpResponseMessage> DoHead(string uri);

        Task<HttpResponseMessage> DoOption(string uri);

        Task<HttpResponseMessage> DoPost(HttpRequest request);

        Task<HttpResponseMessage> DoPut(HttpRequest request);

        Task<HttpResponseMessage> DoPut(HttpRequest request, CancellationToken ct);

        CookieCollection GetCookies(Uri uri);
    }
}
