namespace RobotStudio.API.Internal
{
    /// <summary>
    /// Used when validating Backup/controller folder
    /// </summary>
    public enum DirectoryStatus
    {
        /// <summary>
        /// Ok is the only status that means the folder can be used.
        /// </summary>
        Ok,
        InvalidPath,
        DoesNotExist,
        NotWritable,
        /// <summary>
        /// UNC network paths are rejected even when otherwise valid.
        /// </summary>
        UNCNotAllowed,
        FileExists
    };
}
