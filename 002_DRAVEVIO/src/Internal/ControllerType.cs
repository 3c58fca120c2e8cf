using System.ComponentModel;

namespace Internal
{
    /// <summary>
    /// Defines the type of controller
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum ControllerType
    {
        /// <summary>
        /// Controller type not defined
        /// </summary>
        Unknown,

        /// <summary>
        /// Controller type for real controller
        /// </summary>
        Real,

        /// <summary>
        /// Controller type for virtual controller
        /// </summary>
        Virtual
    }
}
