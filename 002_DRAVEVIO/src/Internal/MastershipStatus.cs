using System.ComponentModel;

namespace Internal
{
    /// <summary>
    /// Enumerates the different possible owner of controller state.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum MastershipStatus
    {
        /// <summary>
        /// No one owner the controller state.
        /// </summary>
        None = 0,

        /// <summary>
        /// A remote station owner the controller state.
        /// </summary>
        Remote = 1,
        
        /// <summary>
        /// A local station owner the controller state.
        /// </summary>
        Local = 2,

        /// <summary>
        /// A internal station owner the controller state.
        /// </summary>
        Internal = 3
    }
}
