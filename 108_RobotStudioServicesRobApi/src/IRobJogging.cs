namespace RobotStudio.Services.RobApi
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Jogging of mechanical units. The public members of RobJogging, which implements it.
    /// </summary>
    public interface IRobJogging
    {
        Task SetMechUnit(string mechUnit);
        Task<string> GetMechUnit();
    }
}
