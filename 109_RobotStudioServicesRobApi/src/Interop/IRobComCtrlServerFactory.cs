/*
 * Maps a native COM factory interface whose three methods each take an interface ID, passed by
 * pointer, and return an object for that interface.
 */
namespace RobotStudio.Services.RobApi.Interop
{
    using System;
    using System.Runtime.Versioning;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Declaration order fixes the vtable slots, so reordering or inserting methods sends calls to
    /// the wrong native function.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("7EB2F0DB-CB77-4cfb-BBFF-FA60E347EBDA")]
    public interface IRobComCtrlServerFactory
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        object CreateRobComCtrlServer([In, MarshalAs(UnmanagedType.BStr)] string ipaddr, [In, MarshalAs(UnmanagedType.BStr)] string systemid, [In] RobCtrlType ctrltype, [In] uint netscanid, [In, MarshalAs(UnmanagedType.Interface)] object pUnkNetScan, [In, MarshalAs(UnmanagedType.LPStruct)] Guid riid);

        [return: MarshalAs(UnmanagedType.Interface)]
        object CreateNetScanServer([In, MarshalAs(UnmanagedType.LPStruct)] Guid riid);

        [return: MarshalAs(UnmanagedType.Interface)]
        object CreateInstance([In, MarshalAs(UnmanagedType.Interface)] object pUnkOuter, [In, MarshalAs(UnmanagedType.LPStruct)] Guid riid);
    }
}
