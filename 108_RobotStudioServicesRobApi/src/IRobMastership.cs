namespace RobotStudio.Services.RobApi
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Mastership of controller resources. The public members of RobMastership, which implements it.
    /// </summary>
    public interface IRobMastership
    {
        Task Request(RobMastershipResource resource);
        Task TryRelease(RobMastershipResource resource);
        Task Release(RobMastershipResource resource);
        Task<RobMastershipInfo> GetInfo(RobMastershipResource resource);
        Task<uint[]> Subscribe(RobMastershipResource[] resources, Action<RobMastershipResource, RobMastershipStatus, uint, bool> callback);
        Task SendHeartBeat();
    }
}
