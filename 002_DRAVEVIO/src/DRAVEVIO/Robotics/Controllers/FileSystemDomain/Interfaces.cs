namespace DRAVEVIO.Robotics.Controllers.FileSystemDomain
{
    /// <summary>
    /// Used to indicate if a file system object (FileSystem) is a file or a directory.
    /// </summary>
    public enum FileType
    {
        /// <summary>
        /// Item is a directory.
        /// </summary>
        Directory,
        /// <summary>
        /// Item is a file.
        /// </summary>
        File,
        /// <summary>
        /// For items that are neither a directory nor a file.
        /// </summary>
        Unknown
    }

    /// <summary>
    /// Interface for the controller FileSystem subsystem.
    /// </summary>
    public interface IFileSystem
    {
        /// <summary>
        /// Gets or sets disc location of folder on Controller.
        /// 
        /// Default value of sever side folder is set to '$(ControllerFolder)/sharedTmp'.
        /// If value is set to empty string (= "") then the controller folder is used.
        /// </summary>
        string LocalDirectory { get; set; }

        /// <summary>
        /// Gets or sets disc location of folder on PC.
        /// 
        /// Default value of client side folder is set to 'tempPath + "\@" + Controller.SystemId'.
        /// </summary>
        string RemoteDirectory { get; set; }

        /// <summary>
        /// Copies a specified file. Uses the LocalDirectory and RemoteDirectory values to establish the full paths.
        /// </summary>
        /// <param name="remoteFile">Specifies the file name for the file to copy.</param>
        void GetFile(string remoteFile);
    }
}
