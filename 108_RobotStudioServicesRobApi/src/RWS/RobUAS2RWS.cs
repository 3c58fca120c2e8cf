/*
 * Implements user authorization over the REST client: users, roles and grants are listed, created,
 * changed and deleted through requests under /uas, each sent with the RWS 2 version string. Every
 * user or role name is URL-encoded before it goes into a path, and form bodies are built by hand
 * as name=value pairs joined with &. Reading one user or role makes several sequential GETs and
 * combines the answers into one info object. An empty description is stored as a single space, and
 * the getters turn that space back into an empty string. Calls about the current user check the
 * controller version against 7.14.0 first.
 */
using System;
using RobotStudio.Services.RobApi.Transport.RWS;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RWS
{
    internal class RobUAS2RWS : IRobUAS2
    {
        private RobControllerConnectionRWS _conn;
        const string _usersUrl = "/uas/users";
        const string _rolesUrl = "/uas/roles";
        const string _grantsUrl = "/uas/grants";
        /// <summary>
        /// The next three paths act on the logged-in user and are used only after the 7.14.0
        /// version check passes.
        /// </summary>
        const string _userGrantsUrl = "/uas/user/grants";
        const string _userPasswordChangeAllowUrl = "/uas/user/password-change-allow";
        const string _userPasswordUrl = "/uas/user/password";
        
        public RobUAS2RWS(RobControllerConnectionRWS conn)
        {
            _conn = conn;
        }

        public async Task<RobUASGrantInfo[]> GetAllGrants()
        {
            var resp = await _conn.RwsClient.GetAsync(_grantsUrl, 
                RwsClient.Rws2VersionString).ConfigureAwait(false);
            // Each response item becomes one grant info built from grant-name, display-name and
            // description. Item order is kept and items are not filtered by type.
            return resp.Items.Select(i => new RobUASGrantInfo
            {
                Id = i["grant-name"], 
                DisplayNameId = i["display-name"],
                DescriptionId = i["description"]
            }).ToArray();
        }

        public async Task<string[]> GetUserNames()
        {
            var resp = await _conn.RwsClient.GetAsync(_usersUrl, 
                RwsClient.Rws2VersionString).ConfigureAwait(false);
            // Only items of type user are kept and other items are dropped, so the result can be
            // an empty array.
            return resp.Items
                .Where(item => item.Type == "user")
                .Select(item => item["name"])
                .ToArray();
        }

        public Task AddGrantToRole(string rolename, string grant)
        {
            rolename = WebUtility.UrlEncode(rolename);
            // The role goes into the path and the grant into the form body, and each is encoded on
            // its own.
            return _conn.RwsClient.PostAsync("/uas/roles/" + rolename + "/add-grant", 
                "grant=" + WebUtility.UrlEncode(grant), 
                RwsClient.Rws2VersionString);
        }

        public Task AddRoleToUser(string username, string rolename)
        {
            username = WebUtility.UrlEncode(username);
            rolename = WebUtility.UrlEncode(rolename);
            // Both names are encoded up front, so the role in the body is already encoded when it
            // is concatenated.
            return _conn.RwsClient.PostAsync("/uas/users/" + username + "/add-role",
                "role=" + rolename,
                RwsClient.Rws2VersionString);
        }

        public Task CreateRole(string rolename, string description = null)
        {
            rolename = WebUtility.UrlEncode(rolename);
            // A null description is sent as an empty value, which gives the body description=.
            var args = "description=" + 
                WebUtility.UrlEncode(description ?? "");
            return _conn.RwsClient.PostAsync("/uas/roles/" + rolename, args,
                RwsClient.Rws2VersionString);
        }

        public Task CreateUser(string username, string password, 
            string description = null, bool enabled = true, 
            bool allowPasswordChange = true)
        {
            username = WebUtility.UrlEncode(username);
            var arg = "password=" + WebUtility.UrlEncode(password);
            // The description is sent only when it is not null, but enabled and
            // password-change-allowed are always sent. For example, CreateUser("op 1", "pw") posts
            // password=pw&enabled=true&password-change-allowed=true to /uas/users/op+1.
            if (description != null)
            {
                arg += "&description=" + WebUtility.UrlEncode(description);
            }
            arg += "&enabled=" + (enabled ? "true" : "false") +
                "&password-change-allowed=" + 
                (allowPasswordChange ? "true" : "false");
            return _conn.RwsClient.PostAsync("/uas/users/" + username, 
                arg, 
                RwsClient.Rws2VersionString);
        }

        public Task DeleteRole(string rolename)
        {
            rolename = WebUtility.UrlEncode(rolename);
            return _conn.RwsClient.DeleteAsync("/uas/roles/" + rolename, 
                RwsClient.Rws2VersionString);
        }

        public Task DeleteUser(string username)
        {
            username = WebUtility.UrlEncode(username);
            return _conn.RwsClient.DeleteAsync("/uas/users/" + username,
                RwsClient.Rws2VersionString);
        }

        public async Task<RobUASRoleInfo> GetRole(string rolename)
        {
            rolename = WebUtility.UrlEncode(rolename);
            var info = new RobUASRoleInfo();
            // The description and the grant list are read one after the other. If either request
            // throws, the exception propagates and no info is returned.
            var resp = await _conn.RwsClient.GetSingleAsync("/uas/roles/" + rolename + "/description",
                RwsClient.Rws2VersionString).ConfigureAwait(false);
            info.Description = resp["description"];
            // A single space means empty here, because SetRoleDescription writes a space for null
            // or empty text.
            if (info.Description == " ")
                info.Description = "";
            var respGrants = await _conn.RwsClient.GetAsync("/uas/roles/" + rolename + "/grants",
                RwsClient.Rws2VersionString).ConfigureAwait(false);
            info.Grants = respGrants.Items.Select(i => i["grant"]).ToArray();
            return info;
        }

        public async Task<string[]> GetRoleNames()
        {
            var resp = await _conn.RwsClient.GetAsync(_rolesUrl, 
                RwsClient.Rws2VersionString).ConfigureAwait(false);
            // Only items of type role-grants give a name, and the name is read from rolename.
            var names = resp.Items.Where(i => i.Type == "role-grants")
                .Select(i => i["rolename"]).ToArray();
            return names;
        }

        public async Task<RobUASUserInfo> GetUser(string username)
        {
            username = WebUtility.UrlEncode(username);
            var info = new RobUASUserInfo();
            // The info is filled by four sequential requests: enable, password-change-allow,
            // description, then roles.
            var resp = await _conn.RwsClient.GetSingleAsync("/uas/users/" + username + "/enable",
                RwsClient.Rws2VersionString).ConfigureAwait(false);
            // The comparison ignores case, so TRUE or True counts as enabled and any other text
            // counts as disabled.
            info.Enabled = string.Compare(resp["enabled"], "true", StringComparison.OrdinalIgnoreCase) == 0;
            resp = await _conn.RwsClient.GetSingleAsync("/uas/users/" + username + "/password-change-allow",
                RwsClient.Rws2VersionString).ConfigureAwait(false);
            info.AllowPasswordChange =
                string.Compare(resp["password-change-allow"], "true", StringComparison.OrdinalIgnoreCase) == 0;
            resp = await _conn.RwsClient.GetSingleAsync("/uas/users/" + username + "/description",
                RwsClient.Rws2VersionString).ConfigureAwait(false);
            info.Description = resp["description"];
            if (info.Description == " ")
                info.Description = "";
            var respGrants = await _conn.RwsClient.GetAsync("/uas/users/" + username + "/roles",
                RwsClient.Rws2VersionString).ConfigureAwait(false);
            // Each item of the roles response gives its rolename, and the items are not filtered
            // by type.
            info.Roles = respGrants.Items.Select(i => i["rolename"]).ToArray();
            return info;
        }

        public Task RemoveGrantFromRole(string rolename, string grant)
        {
            rolename = WebUtility.UrlEncode(rolename);
            return _conn.RwsClient.PostAsync("/uas/roles/" + rolename + "/remove-grant",
                "grant=" + WebUtility.UrlEncode(grant),
                RwsClient.Rws2VersionString);
        }

        public Task RemoveRoleFromUser(string username, string rolename)
        {
            username = WebUtility.UrlEncode(username);
            rolename = WebUtility.UrlEncode(rolename);
            return _conn.RwsClient.PostAsync("/uas/users/" + username + "/remove-role",
                "role=" + rolename,
                RwsClient.Rws2VersionString);
        }

        public Task SetRoleDescription(string rolename, string description)
        {
            rolename = WebUtility.UrlEncode(rolename);
            // Null or empty text is replaced by a single space, which encodes to description=+;
            // GetRole and GetUser turn it back into an empty string.
            if (String.IsNullOrEmpty(description))
                description = " ";
            return _conn.RwsClient.PostAsync("/uas/roles/" + rolename + "/description",
                "description=" + WebUtility.UrlEncode(description),
                RwsClient.Rws2VersionString);
        }

        public Task SetUserAllowPasswordChange(string username, bool allowPasswordChange)
        {
            username = WebUtility.UrlEncode(username);
            return _conn.RwsClient.PostAsync("/uas/users/" + username + "/password-change-allow",
                "allow-password-change=" + (allowPasswordChange ? "true" : "false"),
                RwsClient.Rws2VersionString);
        }

        public Task SetUserDescription(string username, string description)
        {
            username = WebUtility.UrlEncode(username);
            if (String.IsNullOrEmpty(description))
                description = " ";
            return _conn.RwsClient.PostAsync("/uas/users/" + username + "/description",
                "description=" + WebUtility.UrlEncode(description),
                RwsClient.Rws2VersionString);
        }

        public Task SetUserEnabled(string username, bool enabled)
        {
            username = WebUtility.UrlEncode(username);
            return _conn.RwsClient.PostAsync("/uas/users/" + username + "/enable",
                "enabled=" + (enabled ? "true" : "false"),
                RwsClient.Rws2VersionString);
        }

        public Task SetUserPassword(string username, string oldPassword, string newPassword)
        {
            username = WebUtility.UrlEncode(username);
            // Both passwords are URL-encoded so that characters such as & or = in them cannot
            // split the form body.
            var args = "old-password=" + WebUtility.UrlEncode(oldPassword) + 
                "&new-password=" + WebUtility.UrlEncode(newPassword);
            return _conn.RwsClient.PostAsync("/uas/users/" + username + "/password",
                args, RwsClient.Rws2VersionString);
        }

        public async Task<bool> GetCurrentUserAllowPasswordChange()
        {
            string url = _userPasswordChangeAllowUrl;
            // Controllers older than 7.14.0 are queried through the per-user path built from the
            // connection's credential user name. Newer ones use the current-user path.
            if (!_conn.CheckVersion(7, 14, 0))
            {
                var username = WebUtility.UrlEncode(_conn.Credentials.UserName);
                url = "/uas/users/" + username + "/password-change-allow";
            }
            var resp = await _conn.RwsClient.GetSingleAsync(url,
                RwsClient.Rws2VersionString).ConfigureAwait(false);
            return string.Compare(resp["password-change-allow"], "true", 
                StringComparison.OrdinalIgnoreCase) == 0;
        }

        public async Task<string[]> GetCurrentUserGrants()
        {
            // If the version check fails, this throws NotSupportedException before any request is
            // made; it does not fall back as the password-change query does.
            if (!_conn.CheckVersion(7, 14, 0))
                throw new NotSupportedException("Only supported on RobotWare 7.14 and higher");
            var resp = await _conn.RwsClient.GetAsync(_userGrantsUrl,
                RwsClient.Rws2VersionString).ConfigureAwait(false);
            // Each grant name is read from the grantname key of its item.
            return resp.Items.Select(i => i["grantname"]).ToArray();
        }

        public Task SetPasswordCurrentUser(string oldPassword, string newPassword)
        {
            // The same 7.14.0 check applies here, and it throws synchronously before the task is
            // created.
            if (!_conn.CheckVersion(7, 14, 0))
                throw new NotSupportedException("Only supported on RobotWare 7.14 and higher");
            var args = "old-password=" + WebUtility.UrlEncode(oldPassword) +
                "&new-password=" + WebUtility.UrlEncode(newPassword);
            return _conn.RwsClient.PostAsync(_userPasswordUrl,
                args, RwsClient.Rws2VersionString);
        }
    }
}
