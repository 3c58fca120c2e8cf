namespace DRAVEVIO.Robotics.Controllers
{
    using System;

    /// <summary>
    /// Specifies whether read and write access is allowed. The values are powers of two
    /// so that they may be combined in a bit field.
    /// </summary>
    [Flags]
    public enum DeviceAccess
    {
        /// <summary>
        /// Specifies no access on the interface.
        /// </summary>
        None = 0x00,

        /// <summary>
        /// Specifies writing access.
        /// </summary>
        Write = 0x02,

        /// <summary>
        /// Specifies reading access.
        /// </summary>
        Read = 0x01,

        /// <summary>
        /// Specifies read/write access.
        /// </summary>
        ReadWrite = Write | Read
    }
} // namespace DRAVEVIO.Robotics.Controllers
