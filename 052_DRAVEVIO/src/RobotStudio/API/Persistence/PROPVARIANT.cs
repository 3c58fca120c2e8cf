/*
 * A 16-bit type tag, then reserved bytes, then a pointer-sized value and an extra int.
 */
using System;

namespace RobotStudio.API.Persistence
{
    struct PROPVARIANT
    {
        public ushort vt; // Value type, like VT_I4, VT_BSTR ...
        public byte wReserved1;
        public byte wReserved2;
        public uint wReserved3;
        public IntPtr pointerValue;
        public int    p2;
    }
}
