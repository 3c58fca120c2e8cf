namespace RobotStudio.Services.RobApi
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Operator panel of a virtual controller. The public members of RobVcPanel, which implements it.
    /// </summary>
    public interface IRobVcPanel
    {
        bool KeylessModeSwitch { get; }
        bool NoPanelBoard { get; }
        Task SetOperatingModeSelector(RobControllerOperatingMode mode);
        Task SetMotorsOnButtonState(bool pressed);
        Task PressMotorsOn();
        Task<RobEnablingDeviceState> GetEnablingDeviceState();
        Task SetEnablingDeviceState(RobEnablingDeviceState state);
        Task SetMotorState(bool motorsOn);
        Task<bool> WaitForControllerState(RobControllerState newState);
        Task SetOperatingMode(RobControllerOperatingMode requestedMode);
        Task SetEmergencyStop(bool set);
        Task<bool> GetEmergencyStop();
    }
}
