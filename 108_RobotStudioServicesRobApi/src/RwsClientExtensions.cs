using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// Requests on an IRwsClient. The plain forms throw a RobApiException when the controller
    /// answers with an error; the Try forms return the response with its Error set.
    /// </summary>
    public static class RwsClientExtensions
    {
        /// <summary>
        /// The RWS version that requests without an explicit one ask for.
        /// </summary>
        private const string DefaultApiVersion = "2.0";

        public static Task<IRwsResponse> TryGetAsync(this IRwsClient client, string url, string apiVer = DefaultApiVersion)
            => client.SendRequestAsync(url, "GET", null, CancellationToken.None, apiVer);

        public static async Task<IRwsResponse> GetAsync(this IRwsClient client, string url, string apiVer = DefaultApiVersion)
            => Checked(await client.TryGetAsync(url, apiVer).ConfigureAwait(false), "GET", url, null);

        /// <summary>
        /// The first item of the response, or null when it has none.
        /// </summary>
        public static async Task<IRwsResponseItem> GetSingleAsync(this IRwsClient client, string url, string apiVer = DefaultApiVersion)
            => (await client.GetAsync(url, apiVer).ConfigureAwait(false)).Items.FirstOrDefault();

        public static Task<IRwsResponse> TryPostAsync(this IRwsClient client, string url, string payload = null, string apiVer = DefaultApiVersion)
            => client.SendRequestAsync(url, "POST", payload ?? string.Empty, CancellationToken.None, apiVer);

        public static async Task<IRwsResponse> PostAsync(this IRwsClient client, string url, string payload = null, string apiVer = DefaultApiVersion)
            => Checked(await client.TryPostAsync(url, payload, apiVer).ConfigureAwait(false), "POST", url, payload);

        public static async Task<IRwsResponse> PutAsync(this IRwsClient client, string url, string payload = null, string apiVer = DefaultApiVersion, string contentType = null)
            => Checked(await client.SendRequestAsync(url, "PUT", payload ?? string.Empty, CancellationToken.None, apiVer, contentType).ConfigureAwait(false), "PUT", url, payload);

        public static Task<IRwsResponse> TryDeleteAsync(this IRwsClient client, string url, string apiVer = DefaultApiVersion)
            => client.SendRequestAsync(url, "DELETE", null, CancellationToken.None, apiVer);

        public static async Task<IRwsResponse> DeleteAsync(this IRwsClient client, string url, string apiVer = DefaultApiVersion)
            => Checked(await client.TryDeleteAsync(url, apiVer).ConfigureAwait(false), "DELETE", url, null);

        public static Task<IRwsResponse> SendRequestAsync(this IRwsClient client, string url, string methodStr)
            => client.SendRequestAsync(url, methodStr, null, CancellationToken.None, DefaultApiVersion);

        public static Task<IRwsResponse> SendRequestAsync(this IRwsClient client, string url, string methodStr, string payload, CancellationToken ct)
            => client.SendRequestAsync(url, methodStr, payload, ct, DefaultApiVersion);

        public static Task<IRwsResponseRaw> SendRequestRawAsync(this IRwsClient client, string url, string methodStr, string payload, CancellationToken ct)
            => client.SendRequestRawAsync(url, methodStr, payload == null ? null : new StringContent(payload), ct);

        public static Task<IRwsResponseRaw> SendRequestRawAsync(this IRwsClient client, string url)
            => client.SendRequestRawAsync(url, "GET", (HttpContent)null, CancellationToken.None);

        public static Task<IRwsResponseRaw> SendRequestRawAsync(this IRwsClient client, string url, string methodStr, CancellationToken ct)
            => client.SendRequestRawAsync(url, methodStr, (HttpContent)null, ct);

        public static Task<IRwsResponseRaw> SendRequestRawAsync(this IRwsClient client, string url, string methodStr, byte[] data)
            => client.SendRequestRawAsync(url, methodStr, new ByteArrayContent(data), CancellationToken.None);

        /// <summary>
        /// True when the server answers a GET of its root without an error.
        /// </summary>
        public static async Task<bool> TestConnection(this IRwsClient client)
        {
            try
            {
                var resp = await client.SendRequestRawAsync("/").ConfigureAwait(false);
                return resp.Error == null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Polls the progress resource at location (the Location of an accepted request) until its
        /// state is no longer "running"; a non-zero code there fails with that code.
        /// </summary>
        public static async Task WaitForCompletion(this IRwsClient client, string location, CancellationToken ct)
        {
            if (string.IsNullOrEmpty(location))
                return;
            while (true)
            {
                ct.ThrowIfCancellationRequested();
                var item = await client.GetSingleAsync(location).ConfigureAwait(false);
                string state = item?.Data.ContainsKey("state") == true ? item["state"] : null;
                if (!string.Equals(state, "running", StringComparison.OrdinalIgnoreCase))
                {
                    string code = item?.Data.ContainsKey("code") == true ? item["code"] : null;
                    if (!string.IsNullOrEmpty(code) && long.TryParse(code, out long hr) && hr < 0)
                        throw new RobApiException(unchecked((int)hr), item.Data.ContainsKey("msg") ? item["msg"] : null, location);
                    return;
                }
                await Task.Delay(500, ct).ConfigureAwait(false);
            }
        }

        private static IRwsResponse Checked(IRwsResponse response, string method, string url, string payload)
        {
            RwsHelper.ThrowOnError(response.Error, method + " " + url, payload);
            return response;
        }
    }
}
