/*
 * Both fields sit at offset 0, so they overlap: setting one overwrites the other.
 */
using System;
using System.Runtime.InteropServices;

namespace RobotStudio.API.Persistence
{
    [StructLayout(LayoutKind.Explicit)]
    struct PROPSPECDATA
    {
        [FieldOffset(0)]
        public uint propId;
        [FieldOffset(0)]
        public IntPtr propName;
    }
}
