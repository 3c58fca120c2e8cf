/*
 * Four 16-bit fields with 2-byte packing give an 8-byte block with no padding.
 */
using System.Runtime.InteropServices;

namespace RobotStudio.API.Persistence
{
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    internal struct PACKEDMETA
    {
        #region Fields

        public ushort mm;
        public ushort xExt;
        public ushort yExt;
        public ushort reserved;
        #endregion
    }
}
