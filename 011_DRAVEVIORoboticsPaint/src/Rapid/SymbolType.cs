/*
 * Bit flags classifying Rapid symbols. Each named kind has its own distinct power of two, so kinds
 * combine with bitwise OR, and NoSymbol is zero.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.Rapid
{
    [Flags]
    public enum SymbolType
    {
        NoSymbol = 0,
        Atomic = 1,
        Record = 2,
        Alias = 4,
        RecordComponent = 8,
        Constant = 16,
        Variable = 32,
        Persistent = 64,
        Parameter = 128,
        Label = 256,
        For = 512,
        Function = 1024,
        Procedure = 2048,
        Trap = 4096,
        Routine = 8192,
        Module = 16384,
        Task = 32768,
    }
}
