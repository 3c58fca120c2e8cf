using System.Runtime.InteropServices;

namespace RobotStudio.Services.RobApi.RobInstallInterop
{
    // Declarations of the system-building COM server with the members SystemBuilderService calls.
    // The server is Windows-only; where it is not registered, creating a class fails.

    [ComImport]
    [Guid("3DEDDDB1-4A2F-43E1-9745-7728C2E67850")]
    public class RobInstallSystemClass
    {
    }

    [ComImport]
    [Guid("A32FF0AE-96EA-494D-91BC-A461076D67FA")]
    public class RobInstallMediaClass
    {
    }

    [ComImport]
    [Guid("CA725990-0E94-45F7-8E0C-5D9FD176F325")]
    public class RobInstallSystempoolClass
    {
    }

    [ComImport]
    [Guid("A84EB69E-A0D0-4427-844E-6BA40AAEB5B2")]
    public class RobInstallControllerClass
    {
    }

    /// <summary>
    /// A robot system on disk: created, opened and changed.
    /// </summary>
    [ComImport]
    [Guid("74735AAA-33D0-411F-BEA6-5E24FCB18116")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRobInstallSystem
    {
        void InitSystem([In, MarshalAs(UnmanagedType.BStr)] string systemPath);
        void CreateSystem([In, MarshalAs(UnmanagedType.BStr)] string systemPath, [In, MarshalAs(UnmanagedType.BStr)] string key, [In, MarshalAs(UnmanagedType.BStr)] string robotWarePath);
        void InitBackup([In, MarshalAs(UnmanagedType.BStr)] string backupPath, [In, MarshalAs(UnmanagedType.BStr)] string systemPath, [In, MarshalAs(UnmanagedType.BStr)] string robotWarePath, [In, MarshalAs(UnmanagedType.BStr)] string options, [In] uint optionCount);
        void AddDriveModule([In, MarshalAs(UnmanagedType.BStr)] string key, [In] ushort moduleNumber);
        void RemoveDriveModule([In] ushort moduleNumber);
        void GetSystemOptions([MarshalAs(UnmanagedType.BStr)] out string options);
        void SetSystemOptions([In, MarshalAs(UnmanagedType.BStr)] string options);
        void SetProgramPath([In] RobInstallProgramType programType, [In, MarshalAs(UnmanagedType.BStr)] string programName, [In, MarshalAs(UnmanagedType.BStr)] string programPath);
        void GetKeystringInfo([In, MarshalAs(UnmanagedType.BStr)] string key, out uint serialNo, out uint signatureNo, [MarshalAs(UnmanagedType.BStr)] out string programName);
        void AddAdditionalOption([In, MarshalAs(UnmanagedType.BStr)] string key, [In, MarshalAs(UnmanagedType.BStr)] string programPath);
        void RemoveAdditionalOption([In, MarshalAs(UnmanagedType.BStr)] string programName);
        void ReplaceKeystring([In, MarshalAs(UnmanagedType.BStr)] string oldKey, [In, MarshalAs(UnmanagedType.BStr)] string newKey);
    }

    /// <summary>
    /// The folder that holds robot systems.
    /// </summary>
    [ComImport]
    [Guid("787EEEC2-32B4-48DF-A6D1-84A38B10B2A7")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRobInstallSystempool
    {
        void SetSystempoolPath([In, MarshalAs(UnmanagedType.BStr)] string path);
        void CopySystem([In, MarshalAs(UnmanagedType.BStr)] string systemPath, [In, MarshalAs(UnmanagedType.BStr)] string newPath);
    }

    /// <summary>
    /// The boot server of a real controller.
    /// </summary>
    [ComImport]
    [Guid("3E72A1D2-2A2B-4F75-B0CF-6717207A88A5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRobInstallController
    {
        void ChangeBootServer([In, MarshalAs(UnmanagedType.BStr)] string programPath, [In, MarshalAs(UnmanagedType.BStr)] string hostAddress, [In, MarshalAs(UnmanagedType.BStr)] string loginName, [In, MarshalAs(UnmanagedType.BStr)] string password);
        void CheckFTPConnection([In, MarshalAs(UnmanagedType.BStr)] string hostName);
        void EstablishConnection([In, MarshalAs(UnmanagedType.BStr)] string hostName, [In, MarshalAs(UnmanagedType.BStr)] string loginName, [In, MarshalAs(UnmanagedType.BStr)] string password);
    }
}
