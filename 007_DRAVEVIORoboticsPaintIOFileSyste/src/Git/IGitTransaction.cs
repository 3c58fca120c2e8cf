namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git
{
    /// <summary>
    /// Generic inteface for transactions that files can be added to.
    /// </summary>
    public interface IGitTransaction
    {
        /// <summary>
        /// A file is identified by its path together with its replica id.
        /// </summary>
        void AddFileToTransaction(string path, string replicaID);
        bool Contains(string path, string replicaID);
    }
}
