using System;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git
{

    /// <summary>
    /// Identifies a file to be added and committed within a working directory, for the replica it
    /// belongs to.
    /// </summary>
    public class GitAddCommitCommentEventArgs : EventArgs
    {
        /// <summary> 
        /// Gets the working directory path of the owner
        /// </summary>
        /// <value>The WorkingDirPath</value>
        
        private string _workingDirPath;

        /// <summary> 
        /// Gets the RelativeFilePathOfCommitItem shich must end whit "Name"
        /// </summary>
        /// <value>The RelativeFilePathOfCommitItem</value>
        private string _relativeFilePathOfCommitItem;

        /// <summary> 
        /// Gets the replica ID
        /// </summary>
        /// <value>The replicaID</value>
        private string _replicaID;

        /// <summary>
        /// Initializes a new instance of the <see cref="GitAddCommitCommentEventArgs"/> class.
        /// </summary>
        /// <param name="workingDirPath">The working directory path of the owner.</param>
        /// <param name="relativeFilePathOfCommitItem">The commitItemRelativeFilePath  shich must end whit "Name".</param>
        /// <param name="replicaID">The replica ID.</param>
        public GitAddCommitCommentEventArgs(string workingDirPath, string relativeFilePathOfCommitItem, string replicaID)
        {
            _replicaID = replicaID;
            _workingDirPath = workingDirPath;
            _relativeFilePathOfCommitItem = relativeFilePathOfCommitItem;
        }

        public string WorkingDirPath
        {
            get { return _workingDirPath; }
        }

        public string RelativeFilePathOfCommitItem
        {
            get { return _relativeFilePathOfCommitItem; }
        }

        public string ReplicaID
        {
            get { return _replicaID; }
        }

    }
}
