using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// An HTTP(S) client of a controller's RWS server. The public members of RwsClient (XML and
    /// JSON) and RwsClientRemote, which implement it; RwsClientExtensions adds the GET, POST, PUT
    /// and DELETE helpers.
    /// </summary>
    public interface IRwsClient
    {
        Task DisposeAsync();
        Task ConnectAsync();
        Task<IRwsResponse> SendRequestAsync(string relativeUrl, string methodStr, string payload, CancellationToken ct, string apiVer, string contentType = null);
        Task<IRwsResponseRaw> SendRequestRawAsync(string relativeUrl, string methodStr, HttpContent content, CancellationToken ct);
        Task<string> TryGetCookieValue(string cookieName);
    }
}
