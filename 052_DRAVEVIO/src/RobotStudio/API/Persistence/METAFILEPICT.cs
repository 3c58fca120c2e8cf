/*
 * Sequential layout packed to 4 bytes: three uints then a handle, 16 bytes in 32-bit processes and
 * 20 in 64-bit ones.
 */
using System;
using System.Runtime.InteropServices;

namespace RobotStudio.API.Persistence
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct METAFILEPICT
    {
        #region Fields

        public uint mm;
        public uint xExt;
        public uint yExt;
        public System.IntPtr hMF;
        #endregion
    }
}
