namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// What RobServices.RestoreAsync hands its mismatch callback: the kind of mismatch the
    /// controller reported, its details and the version information of the backup.
    /// </summary>
    public class RobRestoreMismatchInfo
    {
        public RobHResult Mismatch { get; set; }

        public string ErrorInfo { get; set; }

        public BackupSystemInformation BackupInfo { get; set; }
    }
}
