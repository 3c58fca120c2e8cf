/*
 * Collects the replica files that make up one version-control commit, stored as normalized path
 * and replica pairs. From construction until commit, each listed replica's GitFileService holds
 * this transaction. CommitTransaction compares each item's newest cached version with the file in
 * the repository folder and stages and commits only the ones that differ. The finally step then
 * detaches the transaction from every service, whether or not the commits succeeded.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.VersionControl;
using DRAVEVIO.Robotics.Paint.IO.FileSystem;
using System.IO;

namespace DRAVEVIO.Robotics.Paint.RobView.Replica
{

    /// <summary>
    /// Transaction class for Git Version Control support.
    /// </summary>
    internal class VersionControlTransaction : IVersionControlTransaction, IGitTransaction
    {
        /// <summary>
        /// Replicas are looked up by Name, both for their Git file services and when matching a
        /// replicaID.
        /// </summary>
        private List<IReplica> _replicaList;
        /// <summary>
        /// Holds at most one item per normalized path and replica pair.
        /// </summary>
        private List<VersionControlTransactionItem> _transactionItemList;

        /// <summary>
        /// List of file paths in transaction.
        /// </summary>
        public List<string> FileList
        {
            get
            {
                // Builds a new list on each call. A path added for two replicas appears twice.
                return _transactionItemList.Select(x => x.Path).ToList();
            }
        }

        /// <summary>
        /// Creates a new VersionControlTransaction.
        /// </summary>
        /// <param name="replicaList">A list of the Replicas supporting version control.</param>
        internal VersionControlTransaction(List<IReplica> replicaList)
        {
            _transactionItemList = new List<VersionControlTransactionItem>();
            _replicaList = replicaList;

            VersionControlSetTransaction();
        }

        #region private methods

        private void VersionControlSetTransaction()
        {
            GitFileService gfs;
            foreach (IReplica replica in _replicaList)
            {
                // The service must be a GitFileService, because the as cast yields null otherwise
                // and SetTransaction then throws.
                gfs = GitFactory.Current.GetCacheFileService(replica.Name) as GitFileService;
                gfs.SetTransaction(this);
            }
        }

        private void VersionControlClearTransaction()
        {
            GitFileService gfs;
            foreach (IReplica replica in _replicaList)
            {
                gfs = GitFactory.Current.GetCacheFileService(replica.Name) as GitFileService;
                // Passing null detaches this transaction from the service.
                gfs.SetTransaction(null);
            }
        }
        
        #endregion

        #region IVersionControlTransaction implementation

        /// <see cref="IVersionControlTransaction.AddFileToTransaction"/>
        public void AddFileToTransaction(string path, string replicaID)
        {
            string cleanPath = FileSystemPath.ConvertToLowerUnixPath(path);
            // First throws if no replica in the list has the given name, so replicaID must match
            // one of them.
            IReplica replica = _replicaList.Where(x => x.Name == replicaID).First();

            // Repeated adds are ignored, so paths that differ only in what ConvertToLowerUnixPath
            // normalizes share one item.
            if (!_transactionItemList.Where(x => x.Path == cleanPath).Where(x => x.replica == replica).Any())
            {
                _transactionItemList.Add(new VersionControlTransactionItem(cleanPath, replica));
            }
        }

        /// <see cref="IVersionControlTransaction.CommitTransaction"/>
        public virtual void CommitTransaction()
        {
            // we don't want to invoke this method from CommitTransaction(string comment)
            // because that method is used by the RobViewReplica when we're not trying to
            // commit through the API (i.e. all writes to Replica files).
            if (GitSettingsManager.CommentsOn)
            {
                RobViewReplica.GetUserComment(this);
            }
            else
            {
                // The API path without comments commits with an empty comment.
                CommitTransaction(string.Empty);
            }
        }

        /// <summary>
        /// Commit changes in list to repository with commit comment.
        /// </summary>
        /// <param name="comment">Comment.</param>
        public virtual void CommitTransaction(string comment)
        {
            try
            {
                string cachedFile;
                string originalFile;
                foreach (VersionControlTransactionItem item in _transactionItemList)
                {
                    // The disk path is plain string concatenation, so the repository path and the
                    // item path must already meet with a separator between them.
                    cachedFile = item.replica.VersionControlGetNewestVersion(item.Path);
                    originalFile = System.IO.File.ReadAllText(item.replica.VersionControlRepositoryPath + item.Path);
                    // Files whose text equals the newest cached version are skipped, so unchanged
                    // files make no commit.
                    if (cachedFile != originalFile)
                        item.replica.VersionControlStageAndCommit(item.Path, comment, GitSettingsManager.UserName);
                }
            }
            finally
            {
                // Runs even if a commit throws, leaving the remaining items uncommitted. The item
                // list itself is kept.
                VersionControlClearTransaction();
            }
            

        }

        /// <see cref="IVersionControlTransaction.Contains"/>        
        public bool Contains(string path, string replicaID)
        {
            string cleanPath = FileSystemPath.ConvertToLowerUnixPath(path);
            IReplica replica = _replicaList.Where(x => x.Name == replicaID).First();

            // Uses the same normalization and matching as AddFileToTransaction, so it is true only
            // for a pair added with the same replica.
            return _transactionItemList.Where(x => x.Path == cleanPath).Where(x => x.replica == replica).Any();
        }

        #endregion
    }

}
