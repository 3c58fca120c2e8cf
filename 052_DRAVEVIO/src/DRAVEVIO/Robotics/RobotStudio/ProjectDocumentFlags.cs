using System;

namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// Flags that applies to a project document
    /// </summary>
    /// 
    [Flags]
    public enum ProjectDocumentFlags
    {
        /// <summary>

        /// No flags.
        /// 
        /// </summary>
        /// 
        None = 0,
        /// <summary>

        /// The project document is locked.
        /// 
        /// </summary>
        /// 
        Locked = 1,
        /// <summary>

        /// The document is to be included in a Pack&amp;Go solution on Save As.
        /// 
        /// </summary>
        /// 
        IncludeInPackAndGo = 2,
        /// <summary>

        /// If this project document is a folder reference this specifies that the folder should be included recursively in a Pack&amp;Go solution on Save As.
        /// 
        /// </summary>
        /// 
        PackRecursive = 4
    }
}
