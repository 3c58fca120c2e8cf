/*
 * Lists, reads, clears and fills the controller's certificate stores through RWS paths built from
 * a group and a store name. GetCertificates cuts each item's cert-pem text into separate PEM
 * blocks and flattens them into one array.
 */
using System.Linq;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RWS
{
    internal class RobCertificateStoreRWS : IRobCertificateStore
    {
        /// <summary>
        /// PEM markers used to cut single certificates out of a concatenated string.
        /// </summary>
        const string beginStr = "-----BEGIN CERTIFICATE-----";
        const string endStr = "-----END CERTIFICATE-----";

        private RobControllerConnectionRWS _conn;

        public RobCertificateStoreRWS(RobControllerConnectionRWS conn)
        {
            _conn = conn;
        }

        public RobControllerConnection Connection => _conn;

        public async Task<string[]> GetCertificateStores(string group)
        {
            var response = await _conn.RwsClient.GetAsync("/ctrl/certstore/" + group).ConfigureAwait(false);
            return response.Items.Select(i => i["store-name"]).ToArray();
        }

        public async Task<string[]> GetCertificates(string group, string store)
        {
            var response = await _conn.RwsClient.GetAsync("/ctrl/certstore/" + group + "/" + store).ConfigureAwait(false);
            var list = new System.Collections.Generic.List<string>();
            foreach (var i in response.Items)
            {
                string str = i["cert-pem"];
                // i1 holds the index of a begin marker, and bi holds where the next search starts,
                // which is the index of the last end marker found.
                int bi = 0, i1 = 0;

                // Adds each block from its begin marker through the end of its end marker. For
                // example, a begin marker at 0 and an end marker at 900 give Substring(0, 900 +
                // 25). Text between blocks is skipped, and a begin marker with no end marker after
                // it stops the loop.
                while ((i1 = str.IndexOf(beginStr, bi)) != -1)
                {
                    if ((bi = str.IndexOf(endStr, i1)) == -1)
                        break;
                    list.Add(str.Substring(i1, bi - i1 + endStr.Length));
                }
            }
            return list.ToArray();
        }

        public Task ClearCertificateStore(string group, string store)
        {
            // Clearing is a post with a null body to the store's clear resource.
            return _conn.RwsClient.PostAsync("/ctrl/certstore/" + group + "/" + store + "/clear", null);
        }

        public Task AddCertificateFromController(string group, string store, string filePath)
        {
            // The controller-side path is fixed and sent as filepath, not uploaded as content.
            filePath = RwsHelper.FixPath(filePath);
            return _conn.RwsClient.PostAsync("/ctrl/certstore/" + group + "/" + store, "filepath=" + filePath);
        }
    }
}
