using System;
using System.Runtime.InteropServices;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.Interop
{
    // Declarations of the robot communication daemon's COM server, with the members the desktop
    // transport (RobCommServerCOM, RobNetscanCOM, RobNetscanProviderCOM, RobApiDesktopContext)
    // calls. The daemon runs on Windows only; where it is not installed, CoGetClassObject fails
    // and the transport is not used.

    /// <summary>
    /// The class object the factory (IRobComCtrlServerFactory) is taken from.
    /// </summary>
    [ComImport]
    [Guid("96F88320-B49F-4CFA-9254-F3AC0D2C19EC")]
    public class RobComCtrlServerClass
    {
    }

    /// <summary>
    /// One connection of the daemon to a controller. Results of asynchronous calls come back
    /// through the callback in RobInParams.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("520452CB-3B39-4B6D-BAB1-82293A21A4B3")]
    public interface IRobComCtrlServer2
    {
        void Connect([In] ref RobInParams inParams, [In, MarshalAs(UnmanagedType.BStr)] string ipAddress, [In, MarshalAs(UnmanagedType.BStr)] string ctrlType, [In] int processId);
        void Disconnect([In] ref RobInParams inParams, [In] int processId);
        void SendCmd([In] ref RobInParams inParams, [In, MarshalAs(UnmanagedType.BStr)] string cmd, [In, MarshalAs(UnmanagedType.BStr)] string url, [In, MarshalAs(UnmanagedType.BStr)] string prop, [In, MarshalAs(UnmanagedType.BStr)] string args);
        void GetProperty([In] ref RobInParams inParams, [In] int propertyId, [MarshalAs(UnmanagedType.BStr)] out string value);
        void SubscribeOnEventUsingFilter([In] ref RobInParams inParams, [In] ref RobEventParams eventParams, [In, MarshalAs(UnmanagedType.BStr)] string url, [In, MarshalAs(UnmanagedType.BStr)] string prop, [In, MarshalAs(UnmanagedType.BStr)] string propArg, [In] uint filter, out uint eventId, [In] uint processId);
        void SubscribeOnNetworkEvent([In] ref RobInParams inParams, [In] ref RobEventParams eventParams, out uint eventId, [In] uint processId);
        void UnsubscribeOnEvent([In] ref RobInParams inParams, [In] uint eventId, [In] uint processId);
        void GetFTPUserAndPassword([In] ref RobInParams inParams, [MarshalAs(UnmanagedType.BStr)] out string userName, [MarshalAs(UnmanagedType.BStr)] out string password);
    }

    /// <summary>
    /// RAPID inter-process communication through a controller connection of the daemon.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("DA6720B9-96C5-42A7-8C2C-0723AC2803C5")]
    public interface IRobComCtrlServerIPCCommand
    {
        void SendIPCCmd([In] ref RobInParams inParams, [In] ref RobEventParams eventParams, [In, MarshalAs(UnmanagedType.BStr)] string cmd, [In, MarshalAs(UnmanagedType.BStr)] string url, [In, MarshalAs(UnmanagedType.BStr)] string prop, [In, MarshalAs(UnmanagedType.BStr)] string propArg, ref int proxy);
        void SendIPCMsg([In] ref RobInParams inParams, [In] ref RobIPCHeaderInternal ipcHdr, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] byte[] data, [In] int size);
    }

    /// <summary>
    /// The daemon's network scanner: the controllers it found and their netscan ids.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("8F27DB85-42B5-4C01-9C45-AE7F9CDDE091")]
    public interface IRobNetScan
    {
        [PreserveSig]
        int GetCtrlFromSystemID([In, MarshalAs(UnmanagedType.BStr)] string systemId, out uint netScanId);
        [PreserveSig]
        int GetCtrlFromURL([In, MarshalAs(UnmanagedType.BStr)] string url, out uint netScanId);
        void GetCtrlList([In, Out] ref RobRetrievalParams retrievalParams, [MarshalAs(UnmanagedType.Interface)] out IRobEnumCtrlIdentity enumCtrlIdentity);
    }

    /// <summary>
    /// Adds controllers that netscan cannot find by broadcast.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("A9034178-152D-45A9-B444-A19F08301FEC")]
    public interface IRobNetScanConfig
    {
        void AddRemoteController([In, MarshalAs(UnmanagedType.BStr)] string ipAddress, out uint netScanId);
    }
}
