using System.ComponentModel;
using System;

namespace Internal
{
    /// <summary>
    /// Flags specifying the state of the panel inputs of an IO unit.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal enum IOPanelInputMask
    {
        /// <summary>
        /// No input.
        /// </summary>
        None            = 0,

        /// <summary>
        /// Emergency stop 1.
        /// </summary>
        Es1             = 0x00000001,

        /// <summary>
        /// Emergency stop 2.
        /// </summary>
        Es2             = 0x00000002,

        /// <summary>
        /// Software emergency stop.
        /// </summary>
        SoftEsi         = 0x00000004,

        /// <summary>
        /// Enable 1
        /// </summary>
        En1             = 0x00000008,

        /// <summary>
        /// Enable 2
        /// </summary>
        En2             = 0x00000010,

        /// <summary>
        /// Automatic mode 1
        /// </summary>
        Auto1           = 0x00000020,

        /// <summary>
        /// Automatic mode 2
        /// </summary>
        Auto2           = 0x00000040,

        /// <summary>
        /// Manual mode 1
        /// </summary>
        Man1            = 0x00000080,

        /// <summary>
        /// Manual full speed mode 1
        /// </summary>
        ManFs1          = 0x00000100,

        /// <summary>
        /// Manual mode 2
        /// </summary>
        Man2            = 0x00000200,

        /// <summary>
        /// Manual full speed mode 2
        /// </summary>
        ManFs2          = 0x00000400,

        /// <summary>
        /// Start
        /// </summary>
        Start           = 0x00000800,

        /// <summary>
        /// Motors on/off
        /// </summary>
        MonPb           = 0x00001000,

        /// <summary>
        /// Operator safe stop 1
        /// </summary>
        As1             = 0x00002000,

        /// <summary>
        /// Operator safe stop 2
        /// </summary>
        As2             = 0x00004000,

        /// <summary>
        /// Software operator safe stop
        /// </summary>
        SoftAsi         = 0x00008000,

        /// <summary>
        /// General safety stop 1 (always accompanied by General mode stop 1)
        /// </summary>
        Gs1             = 0x00010000,

        /// <summary>
        /// General safety stop 2 (always accompanied by General mode stop 2)
        /// </summary>
        Gs2             = 0x00020000,

        /// <summary>
        /// Software general safety stop
        /// </summary>
        SoftGsi         = 0x00040000,

        /// <summary>
        /// Superior Emergency stop 1
        /// </summary>
        SupEs1          = 0x00080000,

        /// <summary>
        /// Superior Emergency stop 2
        /// </summary>
        SupEs2          = 0x00100000,

        /// <summary>
        /// Software  superior safety stop
        /// </summary>
        SoftSsi         = 0x00200000,

        /// <summary>
        /// Customer input 1
        /// </summary>
        Ch1             = 0x00400000,

        /// <summary>
        /// Customer input 2
        /// </summary>
        Ch2             = 0x00800000,

        /// <summary>
        /// Enabling device request 1
        /// </summary>
        Enable1         = 0x01000000,

        /// <summary>
        /// Enabling device input 1:1
        /// </summary>
        Enable2_1       = 0x02000000,

        /// <summary>
        /// Enabling device input 1:2
        /// </summary>
        Enable2_2       = 0x04000000,

        /// <summary>
        /// Enabling device input 1:3
        /// </summary>
        Enable2_3       = 0x08000000,

        /// <summary>
        /// Enabling device input 1:4
        /// </summary>   
        Enable2_4       = 0x10000000
    }
}
