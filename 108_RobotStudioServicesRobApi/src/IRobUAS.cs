namespace RobotStudio.Services.RobApi
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// User authorization system (RobotWare 6 and earlier). The public members of RobUAS, which implements it.
    /// </summary>
    public interface IRobUAS
    {
        Task<string> GetUASConfiguration(RobUasConfigPart part);
        Task SetUASConfiguration(RobUasConfigPart part, string xml);
        Task<string[]> GetUserList();
        Task<string[]> GetGrantList();
    }
}
