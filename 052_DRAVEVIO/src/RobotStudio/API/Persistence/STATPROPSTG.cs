/*
 * Describes one property by its name, numeric id and 16-bit type tag, the same kind of tag
 * PROPVARIANT carries.
 */
using System.Runtime.InteropServices;

namespace RobotStudio.API.Persistence
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct STATPROPSTG
    {
        #region Fields

        public string lpwstrName;
        public uint PROPID;
        public ushort vt;
        #endregion
    }
}
