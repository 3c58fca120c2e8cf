namespace DRAVEVIO.Robotics.RobApi2.Paint.FileServices
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// The file search type
    /// </summary>
    [Flags]
    public enum FileSearchType
    {
        /// <summary>
        /// None file search type
        /// </summary>
        None = 0,

        /// <summary>
        /// The device file search type
        /// </summary>
        Device = 1,

        /// <summary>
        /// The directory file search type
        /// </summary>
        Directory = 2,

        /// <summary>
        /// The file search type
        /// </summary>
        File = 4,

        /// <summary>
        /// The dir and file file search type
        /// </summary>
        All = 8
    }
}
