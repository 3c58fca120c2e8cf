namespace RobotStudio.Services.RobApi
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// User interaction with the controller (UI instructions, remote login). The public members of RobUser, which implements it.
    /// </summary>
    public interface IRobUser
    {
        Task<RobApiResult> RequestManualModePrivileges(RobManualModePrivileges priv);
        Task CancelManualModePrivileges();
        Task GrantManualModePrivileges(uint uid, RobManualModePrivileges privileges);
        Task<RobApiResult> PollManualModePrivileges();
        Task<RobManualModePrivilegesInfo> GetManualModePrivilegesState();
        Task<string[]> GetUserGrants();
        Task<uint> SubscribeOnManualModePrivilegesStateChange(Action<RobManualModePrivilegesInfo> callback);
        Task<uint> SubscribeOnManualModePrivilegesRequestEvent(Action<RobManualModePrivilegesRequestEvent> callback);
        Task RemoteLoginRequest();
        Task RemoteLogoutRequest();
        Task<RobRemoteLoginStateAndChangeCount> GetRemoteLoginState();
    }
}
