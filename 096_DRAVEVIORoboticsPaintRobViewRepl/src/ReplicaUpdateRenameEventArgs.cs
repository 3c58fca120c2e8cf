namespace DRAVEVIO.Robotics.Paint.RobView.Replica
{
    /// <summary>
    /// Event arguments for file system updates
    /// </summary>
    public class ReplicaUpdateRenameEventArgs : ReplicaUpdateEventArgs
    {
        /// <summary>
        /// Instantiates a ReplicaUpdateRenameEventArgs
        /// </summary>
        /// <param name="path">Path to file, including file name</param>
        public ReplicaUpdateRenameEventArgs(string path, string cacheId, string oldPath)
            : this(-1, path, cacheId, oldPath) { }

        /// <summary>
        /// Instantiates a ReplicaUpdateRenameEventArgs
        /// </summary>
        /// <param name="streamSize">Size of file</param>
        /// <param name="path">Path to file, including file name</param>
        public ReplicaUpdateRenameEventArgs(long streamSize, string path, string cacheId, string oldPath)
            :base(streamSize, path, cacheId)
        {
            OldPath = oldPath;
        }
        
        
        /// <summary>
        /// Publicly settable, unlike the base properties, so handlers can change it.
        /// </summary>
        public string OldPath
        {
            get;
            set;
        }
    }
}
