/*
 * Maps a native trace-control COM interface; failing HRESULTs surface as exceptions, and
 * DumpMessages takes raw pointers that the caller must build itself.
 */
namespace RobotStudio.Services.RobApi.Interop
{
    using System;
    using System.Runtime.Versioning;
    using System.Runtime.InteropServices;

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("2F935E9D-9333-4754-BC47-EC88982E72B7")]
    public interface IRobComCtrlServerTrace
    {
        void SetTraceLevel([In] UInt32 dwlevel, [In] UInt32 dwtime);

        void GetTraceLevel(out UInt32 pdwlevel);

        void DumpMessages([In] UInt32 dwDump, [In] IntPtr riid, [In] IntPtr pvObj);
    }
}
