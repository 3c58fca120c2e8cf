/*
 * Defines the type codes for config parameters, with -1 meaning unknown, and the three LAN adaptor
 * port speed settings.
 */
using System;
 
namespace RobotStudio.Services.RobApi
{
    /// Type class for defining config parameters.
    public enum RoCfgType
    {
        Unknown = -1,
        Char    = 0,
        String  = 1,
        Short   = 2,
        Long    = 3,
        Float   = 4,
        Bool    = 5,
        Byte    = 6,
        Word    = 7,
        Ulong   = 8,
        Ushort  = 9,
    }



    public enum RobLANAdaptorPortSpeed
    {
        Auto = 0,
        Speed10 = 1,
        Speed100 = 2,
    }
}
