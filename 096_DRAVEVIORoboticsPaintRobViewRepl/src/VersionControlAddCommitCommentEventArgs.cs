using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.VersionControl;
using DRAVEVIO.Robotics.Paint.IO.FileSystem;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache;

namespace DRAVEVIO.Robotics.Paint.RobView.Replica
{
    /// <summary>
    /// Event argument that is sent when a comment is added to the commit log.
    /// </summary>
    public class VersionControlAddCommitCommentEventArgs : GitAddCommitCommentEventArgs
    {
        private IVersionControlTransaction _transaction;

        /// <summary>
        /// Instantiates a new VersionControlAddCommitCommentEventArgs object
        /// </summary>
        /// <param name="workingDirPath">Physical path to working directory (local git repository), which is the RobView cache folder.</param>
        /// <param name="relativeFilePathOfCommitItem">Physical path to the file relative to working directory.</param>
        /// <param name="replicaID">ID of replica</param>
        /// <param name="transaction">Transaction object</param>
        public VersionControlAddCommitCommentEventArgs(
            string workingDirPath,
            string relativeFilePathOfCommitItem,
            string replicaID,
            IVersionControlTransaction transaction
            ) : base(workingDirPath, relativeFilePathOfCommitItem, replicaID)
        {
            // Stored as given; a null transaction is not rejected.
            _transaction = transaction;
        }

        /// <summary>
        /// Returns the Transaction object
        /// </summary>
        public IVersionControlTransaction Transaction
        {
            get
            {
                return _transaction;
            }
        }
    }
    
}
