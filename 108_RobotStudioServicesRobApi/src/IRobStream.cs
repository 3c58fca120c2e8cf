namespace RobotStudio.Services.RobApi
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Device streams of the controller. The public members of RobStream, which implements it.
    /// </summary>
    public interface IRobStream
    {
        Task<uint> Open(string name, RobOpenStreamFlags oflag, uint mode, int? timeout = null);
        Task Close(uint handle, int? timeout = null);
        Task<byte[]> Read(uint handle, uint bytesToRead, int? timeout = null);
        Task<uint> Write(uint handle, byte[] data, int? timeout = null);
    }
}
