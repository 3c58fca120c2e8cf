/*
 * Mirrors a native CLIPDATA layout for interop, using sequential fields and 4-byte packing.
 */
using System;
using System.Runtime.InteropServices;

namespace RobotStudio.API.Persistence
{
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 4)]
    internal struct CLIPDATA
    {
        public uint cbSize;
        public int ulClipFmt;
        public IntPtr pClipData;
    }
}
