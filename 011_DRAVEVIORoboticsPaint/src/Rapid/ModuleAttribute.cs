using System;

namespace DRAVEVIO.Robotics.Paint.Rapid
{
    /// <summary>
    /// Bit flags that combine on one module; for example, ReadOnly | NoStepIn is 12.
    /// </summary>
    [Flags]
    public enum ModuleAttribute
    {
        None = 0,
        ViewOnly = 1, // this type of module can only be viewed by the Operator
        SystemModule = 2, // this module type acts like a system module even if it is user defined
        NoStepIn = 4, // Cannot step into this module.
        ReadOnly = 8, // module cannot be changed.
        NoView = 16 // module cannot be viewed
    }
}
