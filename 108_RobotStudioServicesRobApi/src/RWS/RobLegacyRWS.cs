/*
 * Resolves the child names of a node in a slash-separated legacy URL tree, such as
 * RAPID/task/module, on top of RWS calls. GetChildNames splits the URL into segments and
 * dispatches on the first one to a per-branch helper. Each helper then dispatches on the segment
 * count to choose between a remote listing, a fixed list, an empty array for leaves, or an
 * unresolved-URL error. CONFIG is the exception: it is forwarded whole to the older RobApi1
 * connection. Segment names are matched case-sensitively, so "rapid" does not match "RAPID".
 */
using RobotStudio.Services.RobApi.Internal;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RWS
{
    internal class RobLegacyRWS : IRobLegacy
    {
        private RobControllerConnectionRWS _conn;


        internal RobLegacyRWS(RobControllerConnectionRWS conn)
        {
            _conn = conn;
        }


        /// <summary>
        /// Example: "/RAPID/T_ROB1/" trims to "RAPID/T_ROB1", which splits into two parts, so
        /// GetRapidChildNames lists the modules of T_ROB1.
        /// </summary>
        public Task<string[]> GetChildNames(string url)
        {
            url = url.Trim('/');
            var urlParts = url.Trim('/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            // An empty URL, or one made only of slashes, splits into no parts, so FirstOrDefault
            // yields null and the root list is returned.
            switch (urlParts.FirstOrDefault())
            {
                case "CONFIG":
                    // Receives the trimmed URL string rather than the split parts.
                    return _conn.RobApi1Connection.Legacy.GetChildNames(url);
                case "DEVICES":
                    return GetDeviceChildNames(urlParts);
                case "EVENTLOGS":
                    return GetEventLogChildNames(urlParts);
                case "IOSYSTEM":
                    return GetIOSystemChildNames(urlParts);
                case "RAPID":
                    return GetRapidChildNames(urlParts);
                case "MOTIONSYSTEM":
                    return GetMotionChildNames(urlParts);
                case "INFOSTREAM":
                    // INFOSTREAM is treated as a leaf at every depth.
                    return Task.FromResult(Array.Empty<string>());
                case "STREAMS":
                    return GetStreamsChildNames(urlParts);
                case null:
                    return Task.FromResult(new[] { "CONFIG", "IOSYSTEM", "RAPID", "MOTIONSYSTEM", "EVENTLOGS", "DEVICES", "INFOSTREAM", "STREAMS" });
                default:
                    // Any other first segment reports SYS_CTRL_E_UNRESOLVED_URL.
                    return TaskUtils.Fail<string[]>(new RobApiException(RobHResult.SYS_CTRL_E_UNRESOLVED_URL, "The URL used to initialize the helper does not resolve to a valid object."));
            }
        }

        /// <summary>
        /// Only the bare STREAMS node resolves, and it has no children; any deeper path fails.
        /// </summary>
        private Task<string[]> GetStreamsChildNames(string[] urlParts)
        {
            if (urlParts.Length == 1)
            {
                return Task.FromResult(Array.Empty<string>());
            }

            return TaskUtils.Fail<string[]>(new RobApiException(RobHResult.SYS_CTRL_E_UNRESOLVED_URL, "The URL used to initialize the helper does not resolve to a valid object."));
        }

        private async Task<string[]> GetDeviceChildNames(string[] urlParts)
        {
            // The remaining segments are joined back together, so DEVICES/a/b becomes "a/b" and a
            // bare DEVICES becomes an empty path.
            var path = string.Join("/", urlParts.Skip(1));
            var children = await _conn.Devices.GetDeviceChildren(path, false).ConfigureAwait(false);
            return children.Select(device => device.Name).ToArray();
        }

        private async Task<string[]> GetEventLogChildNames(string[] urlParts)
        {
            // The domain ids are fetched before the depth is checked, so even an invalid URL makes
            // this request.
            var eventLogIds = await _conn.EventLog.GetDomainIds().ConfigureAwait(false);
            switch (urlParts.Length)
            {
                case 1:
                    return eventLogIds.Select(id => id.ToString()).ToArray();
                // A second segment that matches a known id as a string is a leaf; an unknown id
                // breaks out of the switch to the throw.
                case 2:
                    if (eventLogIds.Any(id => id.ToString() == urlParts[1]))
                    {
                        return Array.Empty<string>();
                    }
                    break;
            }

            // Because the method is async, this exception faults the returned task.
            throw new RobApiException(RobHResult.SYS_CTRL_E_UNRESOLVED_URL, "The URL used to initialize the helper does not resolve to a valid object.");
        }

        private Task<string[]> GetIOSystemChildNames(string[] urlParts)
        {
            // An unknown second segment, such as IOSYSTEM/FOO, falls through to the category list
            // instead of failing.
            if (urlParts.Length > 1)
            {
                switch (urlParts[1])
                {
                    case "IOSIGNALS":
                        return GetIOSignalChildNames(urlParts);
                    case "IOBUSES":
                        return GetIOBusChildNames(urlParts);
                }
            }

            return Task.FromResult(new[] { "IOSIGNALS", "IOBUSES" });
        }

        /// <summary>
        /// Signals are listed only at IOSYSTEM/IOSIGNALS; any deeper signal path is a leaf.
        /// </summary>
        private Task<string[]> GetIOSignalChildNames(string[] urlParts)
        {
            if (urlParts.Length > 2)
            {
                return Task.FromResult(Array.Empty<string>());
            }

            return GetSignalNames();
        }

        private async Task<string[]> GetSignalNames()
        {
            var result = await _conn.RwsClient.GetAsync("/rw/iosystem/signals").ConfigureAwait(false);
            return result.Items.Select(item => item["name"]).ToArray();
        }

        /// <summary>
        /// IOSYSTEM/IOBUSES lists the buses, and IOSYSTEM/IOBUSES/bus lists that bus's units;
        /// anything deeper returns empty.
        /// </summary>
        private Task<string[]> GetIOBusChildNames(string[] urlParts)
        {
            switch (urlParts.Length)
            {
                case 2:
                    return _conn.IO.GetIOBuses();
                case 3:
                    return _conn.IO.GetIOUnits(urlParts[2]);
            }

            return Task.FromResult(Array.Empty<string>());
        }

        private async Task<string[]> GetRapidChildNames(string[] urlParts)
        {
            // The depth maps onto task, module and routine. For example, RAPID/T_ROB1/MainModule
            // has three parts, so it lists the routines of that module.
            switch (urlParts.Length)
            {
                case 1:
                    var tasks = await _conn.Rapid.GetTasks().ConfigureAwait(false);
                    return tasks.Select(t => t.Name).ToArray();
                case 2:
                    var modules = await _conn.Rapid.GetModules(urlParts[1]).ConfigureAwait(false);
                    return modules.Select(m => m.Name).ToArray();
                case 3:
                    return await GetRoutines(taskName: urlParts[1], moduleName: urlParts[2]).ConfigureAwait(false);
                case 4:
                    return Array.Empty<string>();
            }

            // Five or more segments are rejected.
            throw new RobApiException(RobHResult.SYS_CTRL_E_UNRESOLVED_URL, "Invalid RAPID URL.");
        }


        private async Task<string[]> GetRoutines(string taskName, string moduleName)
        {
            // The search is limited to routine symbols inside the single block addressed by the
            // task and module URL.
            var properties = new RobSymbolSearchProperties(RobSymbolType.Routine, RobSymbolSearchMethod.Block)
            {
                BlockUrl = $"/RAPID/{taskName}/{moduleName}",
            };

            var results = await _conn.Rapid.SearchSymbols(properties).ConfigureAwait(false);
            return results.Select(r => r.Name).ToArray();
        }

        private async Task<string[]> GetMotionChildNames(string[] urlParts)
        {
            // The second segment is checked first, so any path not under MECHUNITS fails whatever
            // its depth.
            if (urlParts.Length > 1 && urlParts[1] != "MECHUNITS")
            {
                throw new RobApiException(RobHResult.SYS_CTRL_E_UNRESOLVED_URL, "Invalid MOTIONSYSTEM URL.");
            }

            switch (urlParts.Length)
            {
                case 1:
                    return new[] { "MECHUNITS" };
                case 2:
                    var mechUnits = await _conn.Motion.GetMechanicalUnitsData().ConfigureAwait(false);
                    return mechUnits.Select(m => m.name).ToArray();
                case 3:
                    // MOTIONSYSTEM/MECHUNITS/ROB_1 lists the joint names of ROB_1, and one level
                    // deeper is a leaf.
                    return await GetJointNames(mechUnit: urlParts[2]).ConfigureAwait(false);
                case 4:
                    return Array.Empty<string>();
            }

            throw new RobApiException(RobHResult.SYS_CTRL_E_UNRESOLVED_URL, "Invalid MOTIONSYSTEM URL.");
        }

        private async Task<string[]> GetJointNames(string mechUnit)
        {
            var result = await _conn.RwsClient.GetAsync($"/rw/motionsystem/mechunits/{mechUnit}/calibrationinfo").ConfigureAwait(false);
            // Only axes whose showaxis is exactly "1", or "TRUE" in any letter case, are kept.
            return result.Items
                .Where(item => item["showaxis"] == "1" || string.Equals(item["showaxis"], "TRUE", StringComparison.OrdinalIgnoreCase))
                .Select(item => item["jointname"]).ToArray();
        }
    }
}
