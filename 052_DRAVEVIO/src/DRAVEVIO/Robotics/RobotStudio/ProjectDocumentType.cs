namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// Defines the type of a project document
    /// </summary>
    public enum ProjectDocumentType
    {
        /// <summary>

        /// Project document is a file reference
        /// 
        /// </summary>
        /// 
        FileReference,
        /// <summary>

        /// Project document is a folder reference
        /// 
        /// </summary>
        /// 
        FolderReference,
        /// <summary>

        /// The file is embedded in the station file
        /// 
        /// </summary>
        /// 
        EmbeddedFile
    }
}
