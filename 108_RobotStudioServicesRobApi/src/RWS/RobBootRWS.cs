/*
 * Reads system names and software-update inbox state, and sends inbox operations and update
 * installs as RWS posts over the shared connection. RemoveSystem and GetInboxPath delegate to the
 * connection's RobApi1Connection boot object instead of RWS. Inbox state is read from the
 * SWUPDATEINBOXSTATE environment variable and parsed by RobApi1Helper.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RWS
{
    internal class RobBootRWS : IRobBoot
    {
        private RobControllerConnectionRWS _conn;

        internal RobBootRWS(RobControllerConnectionRWS conn)
        {
            _conn = conn;
        }

        public async Task<string> GetSystemName()
        {
            var response = await _conn.RwsClient.GetAsync("/rw/system").ConfigureAwait(false);
            // Single requires exactly one item titled system in the /rw/system response.
            var item = response.Items.Single(x => x.Title == "system");
            return item["name"];
        }

        public async Task<string[]> GetSystemNames()
        {
            var response = await _conn.RwsClient.GetAsync("/ctrl/system").ConfigureAwait(false);
            // Each item title under /ctrl/system is returned as a system name, in response order.
            return response.Items.Select(x => x.Title).ToArray();
        }

        public Task RemoveSystem(string systemName)
        {
            return _conn.RobApi1Connection.Boot.RemoveSystem(systemName);
        }

        public async Task<RobSysInboxState> GetSysInboxState()
        {
            try
            {
                return RobApi1Helper.ParseInboxState(await _conn.Controller.GetEnvironmentVariable("SWUPDATEINBOXSTATE").ConfigureAwait(false));
            }
            catch (RobApiException ex) when (ex.RobHResult == RobHResult.SYS_CTRL_E_UNRESOLVED_URL)
            {
                return RobSysInboxState.Empty;
            }
        }

        public async Task<bool> IsInboxBusy()
        {
            // Reads the state through the connection's Boot object, and only Open counts as busy.
            return (await _conn.Boot.GetSysInboxState().ConfigureAwait(false)) == RobSysInboxState.Open;
        }

        public Task<string> GetInboxPath()
        {
            return _conn.RobApi1Connection.Boot.GetInboxPath();
        }

        public async Task InvokeInboxOperation(RobInboxOperation operation)
        {
            string operationString;
            switch (operation)
            {
                case RobInboxOperation.Clear: operationString = "clear"; break;
                case RobInboxOperation.Open: operationString = "open"; break;
                // LoadCompleted is sent as close; any other operation throws before a request is
                // made.
                case RobInboxOperation.LoadCompleted: operationString = "close"; break;
                default: throw new NotSupportedException($"Inbox operation not supported: {operation}");
            }
            string url = "/ctrl/system/softwareupdateinbox";
            string requestBody = "operation=" + operationString;
            await _conn.RwsClient.PostAsync(url, requestBody).ConfigureAwait(false);
        }

        public async Task InstallPendingSystemUpdate(string packagePathName)
        {
            string url = "/ctrl/system/update";
            // The package path is sent as given, without FixPath.
            string requestBody = "path=" + packagePathName;
            await _conn.RwsClient.PostAsync(url, requestBody).ConfigureAwait(false);
        }
    }
}
