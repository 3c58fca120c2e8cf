/*
 * Handles manual-mode privileges and remote login for the connected user. Requesting, granting,
 * cancelling and polling privileges, remote login and logout, and reading the user's grants go
 * over the REST client with the RWS 2 version string. Remote login state and the privilege
 * state-change subscription are forwarded to the RobApi1 connection. Privilege request events come
 * from a subscription on /users/rmmp through the connection. Two private unpack methods turn
 * response items into info and event objects by mapping the privilege text to enums and parsing
 * userid.
 */
using System;
using RobotStudio.Services.RobApi.Transport.RWS;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RWS
{
    internal class RobUserRWS : IRobUser
    {
        RobControllerConnectionRWS _conn;
        public RobUserRWS(RobControllerConnectionRWS conn)
        {
            _conn = conn;
        }

        public Task CancelManualModePrivileges()
        {
            return _conn.RwsClient.PostAsync("/users/rmmp/cancel", null, RwsClient.Rws2VersionString);
        }

        public Task GrantManualModePrivileges(uint uid, RobManualModePrivileges privileges)
        {
            // Exec and Modify map to their own names, while None or any other value is sent as
            // deny. For example, GrantManualModePrivileges(5, Modify) posts
            // uid=5&privilege=modify.
            string rose;
            switch (privileges)
            {
                case RobManualModePrivileges.Exec:
                    rose = "exec";
                    break;
                case RobManualModePrivileges.Modify:
                    rose = "modify";
                    break;
                default:
                    rose = "deny";
                    break;
            }
            return _conn.RwsClient.PostAsync("/users/rmmp/grant",
                string.Format("uid={0}&privilege={1}", uid, rose), RwsClient.Rws2VersionString);
        }

        public async Task<RobManualModePrivilegesInfo> GetManualModePrivilegesState()
        {
            var respItem = await _conn.RwsClient.GetSingleAsync(
                "/users/rmmp",
                RwsClient.Rws2VersionString).ConfigureAwait(false);
            return UnpackRMMPInfo(respItem);
        }

        private RobManualModePrivilegesInfo UnpackRMMPInfo(IRwsResponseItem item)
        {
            RobManualModePrivilegesInfo rmmpi = new RobManualModePrivilegesInfo();
            // The text must match exactly, and any value other than the four listed becomes
            // Unknown.
            switch (item["privilege"])
            {
                case "none":
                    rmmpi.State = RobManualModePrivilegesState.None;
                    break;
               case "pending modify":
                    rmmpi.State = RobManualModePrivilegesState.PendingModify;
                    break;
                case "modify":
                    rmmpi.State = RobManualModePrivilegesState.Modify;
                    break;
                case "exec":
                    rmmpi.State = RobManualModePrivilegesState.Exec;
                    break;
                default:
                    rmmpi.State = RobManualModePrivilegesState.Unknown;
                    break;
            }
            // UInt32.Parse throws if userid is not a valid unsigned number, which fails the whole
            // call.
            rmmpi.Uid = UInt32.Parse(item["userid"]);
            // User and ThisIsMe are filled only when the state is not None; otherwise they keep
            // their defaults. ThisIsMe compares the holder's uid with the uid of the RobApi1
            // connection.
            if (rmmpi.State != RobManualModePrivilegesState.None)
            {
                rmmpi.User = RobLoginInfo.Create(item);
                rmmpi.ThisIsMe = rmmpi.Uid == _conn.RobApi1Connection.Uid;
            }
            return rmmpi;
        }

        public Task<RobRemoteLoginStateAndChangeCount> GetRemoteLoginState()
        {
            return _conn.RobApi1Connection.User.GetRemoteLoginState();
        }

        public async Task<string[]> GetUserGrants()
        {
            var resp = await _conn.RwsClient.GetAsync(
                "/uas/users/" + WebUtility.UrlEncode(_conn.Credentials.UserName) + "/grants",
                RwsClient.Rws2VersionString).ConfigureAwait(false);
            // Grant names come from each item's title, not from a named field.
            return resp.Items.Select(item => item.Title).ToArray();
        }

        public async Task<RobApiResult> PollManualModePrivileges()
        {
            var resp = await _conn.RwsClient.GetSingleAsync(
                "/users/rmmp/poll",
                RwsClient.Rws2VersionString).ConfigureAwait(false);
            // code is parsed with int.Parse, so a non-numeric code throws.
            return new RobApiResult(int.Parse(resp["code"]), resp["status"]);
        }

        public Task RemoteLoginRequest()
        {
            return _conn.RwsClient.PostAsync("/users/remoteuser/login", null, RwsClient.Rws2VersionString);
        }

        public Task RemoteLogoutRequest()
        {
            return _conn.RwsClient.PostAsync("/users/remoteuser/logout", null, RwsClient.Rws2VersionString);
        }

        public async Task<RobApiResult> RequestManualModePrivileges(RobManualModePrivileges priv)
        {
            // None is rejected before anything is sent, and any value other than Modify is
            // requested as exec.
            if (priv == RobManualModePrivileges.None)
                throw new ArgumentException("priv");
            await _conn.RwsClient.PostAsync("/users/rmmp",
                "privilege=" + (priv == RobManualModePrivileges.Modify ? "modify" : "exec"),
                RwsClient.Rws2VersionString).ConfigureAwait(false);
            // The result comes from a poll made after the POST completes, not from the POST
            // itself.
            return await PollManualModePrivileges().ConfigureAwait(false);
        }

        public Task<uint> SubscribeOnManualModePrivilegesStateChange(Action<RobManualModePrivilegesInfo> callback)
        {
            return _conn.RobApi1Connection.User.SubscribeOnManualModePrivilegesStateChange(callback);
        }

        public Task<uint> SubscribeOnManualModePrivilegesRequestEvent(
            Action<RobManualModePrivilegesRequestEvent> callback)
        {
            // Each item pushed on /users/rmmp is unpacked and passed to the callback. The returned
            // id comes from the connection's subscription.
            return _conn.Subscribe("/users/rmmp", item =>
            {
                callback(UnpackManualModePrivilegesRequestEvent(item));
            });
        }

        private RobManualModePrivilegesRequestEvent UnpackManualModePrivilegesRequestEvent(IRwsResponseItem item)
        {
            RobManualModePrivilegesRequestEvent ev = new RobManualModePrivilegesRequestEvent();
            // Pending text maps to the privilege being requested, while cancel and unknown values
            // both become None.
            switch(item["privilege"])
            {
                case "cancel":
                    ev.Privileges = RobManualModePrivileges.None;
                    break;
                case "pending modify":
                    ev.Privileges = RobManualModePrivileges.Modify;
                    break;
                case "pending exec":
                    ev.Privileges = RobManualModePrivileges.Exec;
                    break;
                default:
                    ev.Privileges = RobManualModePrivileges.None;
                    break;
            }
            ev.Uid = UInt32.Parse(item["userid"]);
            // User info is filled for every event, including cancel, which differs from the state
            // unpacking above.
            ev.User = RobLoginInfo.Create(item);
            return ev;
        }
    }
}
