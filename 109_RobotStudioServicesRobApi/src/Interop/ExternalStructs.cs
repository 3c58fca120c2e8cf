using System.Runtime.InteropServices;

namespace RobotStudio.Services.RobApi.Interop
{
    /// <summary>
    /// Used internally by RobApi
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct AvailableCtrlsListItem
    {
        public uint netScanID;
    }

    /// <summary>
    /// An 8-byte file based timer structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct FILETIME
    {
        public uint dwLowDateTime;
        public uint dwHighDateTime;
    };
}
