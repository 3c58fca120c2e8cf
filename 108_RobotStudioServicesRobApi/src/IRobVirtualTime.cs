namespace RobotStudio.Services.RobApi
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Virtual time of a virtual controller. The public members of RobVirtualTimeRWS, which implements it.
    /// </summary>
    public interface IRobVirtualTime
    {
        Task Run();
        Task<uint> GetTime();
        Task<uint> GetTimeSlice();
        Task<RobVirtualTimeMode> GetVirtualTimeMode();
        Task<uint> GetVirtualTimeSpeed();
        Task SetTimeSlice(uint time);
        Task SetVirtualTimeMode(RobVirtualTimeMode mode);
        Task SetVirtualTimeSpeed(uint speed);
    }
}
