using System;
using DRAVEVIO.Robotics.Controllers.Internal;


namespace DRAVEVIO.Robotics.Controllers.IOSystemDomain
{
    /// <summary>
    /// Filter types for io object enumerations
    /// </summary>
    [Flags]
    public enum IOFilterTypes
    {
        /// <summary>
        /// All objects
        /// </summary>
        All = 0x0,

        /// <summary>
        /// No filter bit set.
        /// </summary>
        None = 0x0,

        /// <summary>
        /// Systems object
        /// </summary>
        System = 0x1,

        /// <summary>
        /// Digital object
        /// </summary>
        Digital = 0x2,

        /// <summary>
        /// Analog object
        /// </summary>
        Analog = 0x4,

        /// <summary>
        /// Group object
        /// </summary>
        Group = 0x8,

        /// <summary>
        /// Input object
        /// </summary>
        Input = 0x10,

        /// <summary>
        /// Output object
        /// </summary>
        Output = 0x20,

        /// <summary>
        /// Unit object
        /// </summary>
        Unit = 0x40,

        /// <summary>
        /// Common object
        /// </summary>
        Common = 0x80
    };

    /// <summary>
    /// SignalType enum type.
    /// </summary>
    public enum SignalType
    {
        /// <summary>
        /// Analog input (AI)
        /// </summary>
        AnalogInput = 0,
        /// <summary>
        /// Analog output (AO)
        /// </summary>
        AnalogOutput = 1,
        /// <summary>
        /// Digital input (DI)
        /// </summary>
        DigitalInput = 2,
        /// <summary>
        /// Digital output (DO)
        /// </summary>
        DigitalOutput = 3,
        /// <summary>
        /// Group input (GI)
        /// </summary>
        GroupInput = 4,
        /// <summary>
        /// Group output (GO)
        /// </summary>
        GroupOutput = 5,
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 6
    }

    /// <summary>
    /// SignalQuality enum type.
    /// </summary>
    public enum SignalQuality
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown,
        /// <summary>
        /// Good
        /// </summary>
        Good,
        /// <summary>
        /// Bad
        /// </summary>
        Bad
    }


    /// <summary>
    /// SignalChangedEventHandler delegate.
    /// </summary>
    [Obsolete("No longer supported")]
    public delegate void SignalChangedEventHandler(Object sender, SignalChangedEventArgs e);

    /// <summary>
    /// UnitChangedEventHandler delegate.
    /// </summary>
    [Obsolete("No longer supported")]
    public delegate void UnitChangedEventHandler(Object sender, UnitStateChangedEventArgs e);

    /// <summary>
    /// UnitSignalChangedEventHandler delegate.
    /// </summary>
    [Obsolete("No longer supported")]
    public delegate void UnitSignalChangedEventHandler(Object sender, UnitSignalChangedEventArgs e);
}
