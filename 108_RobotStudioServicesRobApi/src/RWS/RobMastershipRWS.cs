/*
 * Maps the CFG, RAPID and Motion mastership resources onto controller mastership domains, then
 * reads, requests, releases and subscribes to them over RWS. Every call here uses the default
 * mapping, so CFG and RAPID both resolve to the shared "edit" domain, and requesting or releasing
 * either one acts on the same domain. Subscribe registers one subscription per distinct domain.
 * Its change handler maps each event's domain back to the resources the caller asked for.
 * SendHeartBeat posts to the mastership watchdog endpoint.
 */
using System.Linq;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RWS
{
    internal class RobMastershipRWS : IRobMastership
    {
        private RobControllerConnectionRWS _conn;


        public RobMastershipRWS(RobControllerConnectionRWS conn)
        {
            _conn = conn;
        }


        public async Task<RobMastershipInfo> GetInfo(RobMastershipResource resource)
        {
            var domainName = GetMastershipDomainName(resource);
            var response = await _conn.RwsClient.GetSingleAsync($"/rw/mastership/{domainName}").ConfigureAwait(false);
            return ParseMastershipInfo(response);
        }

        private RobMastershipInfo ParseMastershipInfo(IRwsResponseItem item)
        {
            var loginInfo = RobLoginInfo.Create(item);
            var status = ParseMastershipStatus(item["mastership"]);
            // A missing mastershipheldbyme field counts as false, and only an exact,
            // case-sensitive "TRUE" counts as held.
            bool heldByMe = item.Data.TryGetValue("mastershipheldbyme", out var o) && (string)o == "TRUE";

            return new RobMastershipInfo(loginInfo, status, heldByMe);
        }

        private static RobMastershipStatus ParseMastershipStatus(string status)
        {
            // Matching ignores case, so "Remote" gives HeldRemote; any unrecognised value throws
            // ArgumentException.
            switch (status.ToLowerInvariant())
            {
                case "nomaster": return RobMastershipStatus.None;
                case "remote": return RobMastershipStatus.HeldRemote;
                case "local": return RobMastershipStatus.HeldLocal;
                case "internal": return RobMastershipStatus.HeldInternal;
            }

            throw new System.ArgumentException("Invalid mastership status '" + status + "'");
        }

        public Task Request(RobMastershipResource resource)
        {
            var domainName = GetMastershipDomainName(resource);
            return _conn.RwsClient.PostAsync($"/rw/mastership/{domainName}/request");
        }

        /// <summary>
        /// Every caller in this class passes only the resource, so useCfgAndRapid stays false and
        /// CFG and RAPID both become "edit".
        /// </summary>
        private static string GetMastershipDomainName(RobMastershipResource resource, bool useCfgAndRapid = false)
        {
            switch (resource)
            {
                case RobMastershipResource.CFG:
                    return useCfgAndRapid ? "cfg" : "edit";
                case RobMastershipResource.Motion:
                    return "motion";
                case RobMastershipResource.RAPID:
                    return useCfgAndRapid ? "rapid" : "edit";
            }

            throw new System.ArgumentException("Not supported mastership resource");
        }

        /// <summary>
        /// This is the reverse of GetMastershipDomainName: "edit" expands to both CFG and RAPID.
        /// </summary>
        private static RobMastershipResource[] GetResources(string domainName)
        {
            switch (domainName)
            {
                case "edit":
                    return new[] { RobMastershipResource.CFG, RobMastershipResource.RAPID };
                case "cfg":
                    return new[] { RobMastershipResource.CFG };
                case "rapid":
                    return new[] { RobMastershipResource.RAPID };
                case "motion":
                    return new[] { RobMastershipResource.Motion };
            }

            throw new System.ArgumentException("Unknown mastership domain '" + domainName + "'");
        }

        public async Task<uint[]> Subscribe(RobMastershipResource[] resources, System.Action<RobMastershipResource, RobMastershipStatus, uint, bool> callback)
        {
            // Distinct ensures that asking for CFG and RAPID together subscribes to "edit" only
            // once.
            var domains = resources.Select(r => GetMastershipDomainName(r)).Distinct();
            var onChange = new System.Action<IRwsResponseItem>(item =>
            {
                // The uid stays 0 when the field is missing or cannot be parsed.
                uint uid = 0;
                if (item.Data.ContainsKey("uid"))
                {
                    uint.TryParse(item["uid"], out uid);
                }

                var status = ParseMastershipStatus(item["mastership"]);
                // A status of None always gives false, even if the uid matches the connection's.
                bool heldByMe = status != RobMastershipStatus.None && uid == RobApi1Helper.GetUid(_conn);

                // The item title names the domain. An "edit" event fans out to CFG and RAPID, but
                // only the resources that were requested receive the callback.
                foreach (var res in GetResources(item.Title))
                {
                    if (resources.Contains(res))
                    {
                        callback(res, status, uid, heldByMe);
                    }
                }
            });

            // The subscriptions start concurrently, and the returned ids follow the order of the
            // distinct domains.
            var ids = await Task.WhenAll(domains.Select(d => _conn.Subscribe($"/rw/mastership/{d}", onChange))).ConfigureAwait(false);
            return ids.ToArray();
        }

        public Task TryRelease(RobMastershipResource resource)
        {
            var domainName = GetMastershipDomainName(resource);
            // Posts to the same release endpoint as Release, but through TryPostAsync instead of
            // PostAsync.
            return _conn.RwsClient.TryPostAsync($"/rw/mastership/{domainName}/release");
        }

        public Task Release(RobMastershipResource resource)
        {
            var domainName = GetMastershipDomainName(resource);
            return _conn.RwsClient.PostAsync($"/rw/mastership/{domainName}/release");
        }

        public Task SendHeartBeat()
        {
            return _conn.RwsClient.PostAsync("/rw/mastership/watchdog");
        }
    }
}
