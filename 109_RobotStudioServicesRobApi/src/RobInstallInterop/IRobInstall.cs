/*
 * Declares COM interop types for enumerating system-pool items, each reporting a path, a name and
 * a major/minor/revision version through out parameters, plus an owner enum, a program-info struct
 * and restart-mode values.
 */
using System;
using System.Runtime.InteropServices;

namespace RobotStudio.Services.RobApi.RobInstallInterop
{
    [Guid("A5527C70-FF77-41BE-A3A5-F03EC8EFC013")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRobInstallSystempoolEnumItems
    {
        /// <summary>
        /// pceltFetched reports how many items came back; zero means the enumeration is exhausted.
        /// </summary>
        void Next([In] uint celt, [MarshalAs(UnmanagedType.Interface)] out IRobInstallSystempoolItem rgelt, out uint pceltFetched);
        /// <summary>
        /// The copy arrives as a plain IUnknown object, so callers cast it to
        /// IRobInstallSystempoolEnumItems themselves.
        /// </summary>
        void Clone([MarshalAs(UnmanagedType.IUnknown)] out object ppRobInstallSystempoolEnumItems);
        void Skip([In] uint celt);
        void Reset();
    }

    [Guid("3FF9A095-400D-4063-BB17-485B26C24EE5")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRobInstallSystempoolItem
    {
        void GetPath([MarshalAs(UnmanagedType.BStr)] out string bstrPath);
        void GetName([MarshalAs(UnmanagedType.BStr)] out string bstrName);
        void GetMajor(out ushort wMajor);
        void GetMinor(out ushort wMinor);
        void GetRevision(out ushort wRevision);
    }

    public enum RobInstallOwner
    {
        RiOwnerRobot,
        RiOwnerPaint
    }

    /// <summary>
    /// Field order and Pack = 4 fix the marshalled offsets, so reordering fields breaks interop.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct RobInstallProgramInfo
    {
        public RobInstallProgramType Type;
        public ushort wMajor;
        public ushort wMinor;
        public ushort wRevision;
        public ushort wBuild;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrTitle;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrDescription;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrDate;
    }

    public enum RobInstallRestartMode
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no named mode.
        /// </summary>
        Warm = 1,
        Cold = 2,
        Installation = 3,
        Xtra = 4
    }
}
