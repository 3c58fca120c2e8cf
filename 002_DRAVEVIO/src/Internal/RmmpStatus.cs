using System.ComponentModel;

namespace Internal
{
    /// <summary>
    /// Enumerates the possible states of Request Mastership on Pendant state.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum RmmpStatus
    {
        /// <summary>
        /// Rmmp disabled and no pendants are in Modify state.
        /// </summary>
        None = 0x00,

        /// <summary>
        /// Rmmp disabled and one (or more) pendants are in modify state.
        /// </summary>
        Modify = 0x01,

        /// <summary>
        /// Rmmp enabled (and no modified pendants).
        /// </summary>
        Execute = 0x02,

        /// <summary>
        /// Rmmp enabled, one or several pendants are in modify state.
        /// </summary>
        PendingModify = 0x03
    }
}
