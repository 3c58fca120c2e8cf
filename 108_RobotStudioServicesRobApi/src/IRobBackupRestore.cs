namespace RobotStudio.Services.RobApi
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Interface for Backup and Restore
    /// </summary>
    /// <remarks>
    /// This is an OMG Service Interface (OSI) that is shared between multiple providers.
    /// </remarks>
    public interface IRobBackupRestore
    {
        /// <summary>
        /// Creates a new backup of the system
        /// </summary>
        /// <param name="path"></param>
        /// <param name="archive"></param>
        /// <returns></returns>
        /// <remarks>
        /// GET /ctrl/backup?action=backup
        /// </remarks>
        Task Backup(string path, bool archive);

        /// <summary>
        /// Checks the backup for restoring on the controller
        /// </summary>
        /// <param name="path"></param>
        /// <param name="include"></param>
        /// <param name="ignore"></param>
        /// <param name="includeControllerSettings"></param>
        /// <param name="includeSafetySettings"></param>
        /// <param name="includeUasSettings"></param>
        /// <returns></returns>
        /// <remarks>
        /// GET /ctrl/backup?action=check_restore
        /// </remarks>
        Task<RobApiResult> CheckRestore(string path, RobRestoreInclude include, RobRestoreIgnoreMismatch ignore, RobRestoreIncludeControllerSettings includeControllerSettings, RobRestoreIncludeSafetySettings includeSafetySettings, RobRestoreIncludeUasSettings includeUasSettings);

        /// <summary>
        /// Compresses a directory at the controller
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="destPath"></param>
        /// <returns></returns>
        /// <remarks>
        /// GET /ctrl/backup?action=archive
        /// </remarks>
        Task<string> Compress(string sourcePath, string destPath);

        /// <summary>
        /// Decompresses a file at the controller
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="destPath"></param>
        /// <returns></returns>
        /// <remarks>
        /// GET /ctrl/backup?action=extract
        /// </remarks>
        Task Decompress(string filePath, string destPath);

        /// <summary>
        /// The state of the backup and restore process
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// GET /ctrl/backup?action=get_state
        /// </remarks>
        Task<RobBackupState> GetBackupState();

        /// <summary>
        /// Fetches the software and system information from the backup
        /// </summary>
        /// <param name="ctrlPath"></param>
        /// <returns></returns>
        /// <remarks>
        /// GET /ctrl/backup?action=get_versioninfo&ctrlpath=
        /// </remarks>
        Task<BackupSystemInformation> GetVersionInfoFromBackup(string ctrlPath);

        /// <summary>
        /// Restore the contents of a backup to the controller
        /// </summary>
        /// <param name="path"></param>
        /// <param name="include"></param>
        /// <param name="ignore"></param>
        /// <param name="includeControllerSettings"></param>
        /// <param name="includeSafetySettings"></param>
        /// <param name="includeUasSettings"></param>
        /// <param name="deleteDirectory"></param>
        /// <returns></returns>
        /// <remarks>
        /// GET /ctrl/backup?action=restore
        /// </remarks>
        Task Restore(string path, RobRestoreInclude include, RobRestoreIgnoreMismatch ignore, RobRestoreIncludeControllerSettings includeControllerSettings, RobRestoreIncludeSafetySettings includeSafetySettings, RobRestoreIncludeUasSettings includeUasSettings, bool deleteDirectory);

        /// <summary>
        /// Registers a callback for backup and restore events. The callback receives the event and
        /// a uint. The returned uint comes back asynchronously, like the other members here.
        /// </summary>
        Task<uint> SubscribeOnBackupEvents(Action<RobBackupEvent, uint> callback);
    }
}
