/*
 * Property-set status record filled by IPropertyStorage.Stat; with Pack 4 it is 64 bytes, and its
 * times come in modified, created, accessed order, unlike the argument order of SetTimes.
 */
using System;
using System.Runtime.InteropServices;

namespace RobotStudio.API.Persistence
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct STATPROPSETSTG
    {
        #region Fields

        public Guid fmtid;
        public Guid clsid;
        public uint grfFlags;
        public System.Runtime.InteropServices.FILETIME mtime;
        public System.Runtime.InteropServices.FILETIME ctime;
        public System.Runtime.InteropServices.FILETIME atime;
        public uint dwOSVersion;
        #endregion
    }
}
