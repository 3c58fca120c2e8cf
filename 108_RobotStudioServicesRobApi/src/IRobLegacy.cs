namespace RobotStudio.Services.RobApi
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Members kept for older callers. The public members of RobLegacy, which implements it.
    /// </summary>
    public interface IRobLegacy
    {
        Task<string[]> GetChildNames(string url);
    }
}
