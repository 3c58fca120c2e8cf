namespace DRAVEVIO.Robotics.Internal
{
    using System.ComponentModel;

    /// <summary>
    /// Information about a backup event.
    /// </summary>
    public struct BackupEventInfo
    {
        /// <summary>
        /// <b>true</b> if the backup has finished.
        /// </summary>
        public bool Finished;

        /// <summary>
        /// The sequence number of the event.
        /// </summary>
        public int SequenceNo;
    }

    /// <summary>
    /// Information about a configuration attribute.
    /// </summary>
    public struct CfgAttributeInfo
    {
        /// <summary>
        /// <b>true</b> if the attribute is mandatory.
        /// </summary>
        public bool Mandatory;

        /// <summary>
        /// The size of the attribute.
        /// </summary>
        public int Size;

        /// <summary>
        /// The initial value of the attribute.
        /// </summary>
        public object Initial;

        /// <summary>
        /// The maximum value of the attribute.
        /// </summary>
        public object Max;

        /// <summary>
        /// The minimum value of the attribute.
        /// </summary>
        public object Min;

        /// <summary>
        /// The unit of the attribute.
        /// </summary>
        public object Unit;
    }

    /// <summary>
    /// Specifies the type of a controller.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum ControllerType
    {
        /// <summary>The controller type is unknown.</summary>
        Unknown = 0,
        /// <summary>A real controller.</summary>
        Real = 1,
        /// <summary>A virtual controller.</summary>
        Virtual = 2
    }
}
