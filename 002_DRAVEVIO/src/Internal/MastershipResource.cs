using System.ComponentModel;

namespace Internal
{
    /// <summary>
    /// Defines a mastership resource.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum MastershipResource
    {
        /// <summary>
        /// No resource.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Rapid resource.
        /// </summary>
        Rapid = 1,

        /// <summary>
        /// Configuration resource.
        /// </summary>
        Configuration = 2,

        /// <summary>
        /// Motion resource.
        /// </summary>
        Motion = 4,

        /// <summary>
        /// InformationStrem resource.
        /// </summary>
        InfoStream = 8,

        /// <summary>
        /// All resources.
        /// </summary>
        All = Rapid | Configuration | Motion | InfoStream
    }
}
