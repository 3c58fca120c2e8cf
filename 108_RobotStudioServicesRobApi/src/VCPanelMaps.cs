/*
 * Single-bit uint masks in two sets, VCPanelDIMap and VCPanelDOMap. Combine them with | and test
 * them with &; for example, (inputs & VCPanelDIMap.AUTO1) != 0 tests one bit, and ES1 | ES2 is
 * 0x3.
 */
namespace RobotStudio.Services.RobApi
{
    internal static class VCPanelDIMap
    {
        public const uint ES1 = 0x1;
        public const uint ES2 = 0x2;
        public const uint SOFTESI = 0x4;
        public const uint EN1 = 0x8;
        public const uint EN2 = 0x10;
        public const uint AUTO1 = 0x20;
        public const uint AUTO2 = 0x40;
        public const uint MAN1 = 0x80;
        public const uint MANFS1 = 0x100;
        public const uint MAN2 = 0x200;
        public const uint MANFS2 = 0x400;
        public const uint START = 0x800;
        public const uint MONPB = 0x1000;
        public const uint AS1 = 0x2000;
        public const uint AS2 = 0x4000;
        public const uint SOFTASI = 0x8000;
        public const uint GS1 = 0x10000;
        public const uint GS2 = 0x20000;
        public const uint SOFTGSI = 0x40000;
        public const uint SUPES1 = 0x80000;
        public const uint SUPES2 = 0x100000;
        public const uint SOFTSSI = 0x200000;
        public const uint CH1 = 0x400000;
        public const uint CH2 = 0x800000;
        public const uint ENABLE1 = 0x1000000;
        public const uint ENABLE2_1 = 0x2000000;
        public const uint ENABLE2_2 = 0x4000000;
        public const uint ENABLE2_3 = 0x8000000;
        /// <summary>
        /// The VCPanelDIMap set uses bits 0 through 28 (0x10000000); bits 29 to 31 have no name.
        /// </summary>
        public const uint ENABLE2_4 = 0x10000000;
    }

    internal static class VCPanelDOMap
    {
        public const uint SOFTESO = 0x1;
        public const uint SOFTASO = 0x2;
        public const uint SOFTGSO = 0x4;
        public const uint SOFTSSO = 0x8;
        public const uint MOTLMP = 0x10;
        /// <summary>
        /// The VCPanelDOMap set uses bits 0 through 5, so any higher bit in a value matches no
        /// constant here.
        /// </summary>
        public const uint ENABLE1O = 0x20;
    }
}
