using System;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RobApi1
{
    /// <summary>
    /// Backup and restore of the controller system. These services go through the RWS
    /// connection of the controller.
    /// </summary>
    internal class RobBackupRestore : IRobBackupRestore
    {
        private RobControllerConnectionRobApi1 _conn;

        internal RobBackupRestore(RobControllerConnectionRobApi1 conn)
        {
            _conn = conn;
        }

        private IRobBackupRestore Rws => _conn.GetRWS().BackupRestore;

        public Task Backup(string path, bool archive) => Rws.Backup(path, archive);

        public Task<RobApiResult> CheckRestore(string path, RobRestoreInclude include, RobRestoreIgnoreMismatch ignore, RobRestoreIncludeControllerSettings includeControllerSettings, RobRestoreIncludeSafetySettings includeSafetySettings, RobRestoreIncludeUasSettings includeUasSettings)
            => Rws.CheckRestore(path, include, ignore, includeControllerSettings, includeSafetySettings, includeUasSettings);

        public Task<string> Compress(string sourcePath, string destPath) => Rws.Compress(sourcePath, destPath);

        public Task Decompress(string filePath, string destPath) => Rws.Decompress(filePath, destPath);

        public Task<RobBackupState> GetBackupState() => Rws.GetBackupState();

        public Task<BackupSystemInformation> GetVersionInfoFromBackup(string ctrlPath) => Rws.GetVersionInfoFromBackup(ctrlPath);

        public Task Restore(string path, RobRestoreInclude include, RobRestoreIgnoreMismatch ignore, RobRestoreIncludeControllerSettings includeControllerSettings, RobRestoreIncludeSafetySettings includeSafetySettings, RobRestoreIncludeUasSettings includeUasSettings, bool deleteDirectory)
            => Rws.Restore(path, include, ignore, includeControllerSettings, includeSafetySettings, includeUasSettings, deleteDirectory);

        public Task<uint> SubscribeOnBackupEvents(Action<RobBackupEvent, uint> callback) => Rws.SubscribeOnBackupEvents(callback);
    }
}
