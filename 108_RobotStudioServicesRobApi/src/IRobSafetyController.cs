namespace RobotStudio.Services.RobApi
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Safety controller configuration and state. The public members of RobSafetyController, which implements it.
    /// </summary>
    public interface IRobSafetyController
    {
        RobControllerConnection Connection { get; }
        Task LoadSafetyConfigurationFileFromController(string ctrlPath);
        Task<uint> WriteSafetyConfigurationFileToController( string configFile, ConfigFileOperation operation, ConfigDomain domain);
        Task<RobScorchConfigDefault> GetConfigDefaultStatus();
        Task<RobScorchConfigLoadStatus> GetConfigLoadStatus();
        Task<RobScorchConfigStatus> GetConfigStatus();
        Task<int> GetConfigChangeCount();
        Task SetSafetyConfigurationUnLocked();
        Task ResetSafetyControllerToFactoryDefault();
    }
}
