namespace RobotStudio.Services.RobApi
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// User authorization system (RobotWare 7). The public members of RobUAS2RWS, which implements it.
    /// </summary>
    public interface IRobUAS2
    {
        Task<RobUASGrantInfo[]> GetAllGrants();
        Task<string[]> GetUserNames();
        Task AddGrantToRole(string rolename, string grant);
        Task AddRoleToUser(string username, string rolename);
        Task CreateRole(string rolename, string description = null);
        Task CreateUser(string username, string password, string description = null, bool enabled = true, bool allowPasswordChange = true);
        Task DeleteRole(string rolename);
        Task DeleteUser(string username);
        Task<RobUASRoleInfo> GetRole(string rolename);
        Task<string[]> GetRoleNames();
        Task<RobUASUserInfo> GetUser(string username);
        Task RemoveGrantFromRole(string rolename, string grant);
        Task RemoveRoleFromUser(string username, string rolename);
        Task SetRoleDescription(string rolename, string description);
        Task SetUserAllowPasswordChange(string username, bool allowPasswordChange);
        Task SetUserDescription(string username, string description);
        Task SetUserEnabled(string username, bool enabled);
        Task SetUserPassword(string username, string oldPassword, string newPassword);
        Task<bool> GetCurrentUserAllowPasswordChange();
        Task<string[]> GetCurrentUserGrants();
        Task SetPasswordCurrentUser(string oldPassword, string newPassword);
    }
}
