namespace Internal
{
    /// <summary>
    /// Contains information about the current Backup operation, typically how many files have been done so far and if the backup operation has finished.
    /// </summary>
    public struct BackupEventInfo
    {
        /// <summary>
        /// True if the backup operation has finished, otherwise false
        /// </summary>
        public bool Finished;

        /// <summary>
        /// The current file being backed up
        /// </summary>
        public int SequenceNo;
    }
}
