/*
 * Flags for how a routine argument is passed; members can combine.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.Rapid
{
    [Flags]
    public enum ArgumentReferenceType
    {
        None = 0,
        In = 1,
        Var = 2,
        Pers = 4,
        InOut = 8,
        Ref = 22
    }
}
