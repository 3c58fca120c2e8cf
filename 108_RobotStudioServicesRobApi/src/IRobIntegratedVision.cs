namespace RobotStudio.Services.RobApi
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Cameras of the integrated vision option. The public members of RobIntegratedVision, which implements it.
    /// </summary>
    public interface IRobIntegratedVision
    {
        event EventHandler CamerasRefreshed;
        void OnCamerasRefreshed();
        Task<RobCameraInfo> GetCameraInfoUsingIndex(uint cameraIndex);
        Task<uint> GetNumberOfCameras();
        Task<bool> IsOptionPresent();
        Task SetCameraName(uint cameraIndex, string newName);
        Task RefreshCameras();
        Task SetCameraUserCredentials(uint cameraIndex, string userName, string password);
        Task SetCameraEmulator(string macAddress, string ipAddress, string subnetMask);
    }
}
