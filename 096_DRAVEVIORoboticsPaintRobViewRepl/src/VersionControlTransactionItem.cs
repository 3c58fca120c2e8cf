/*
 * Pairs a file path with the replica it belongs to.
 */
using DRAVEVIO.Robotics.Paint.IO.FileSystem;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Replica
{
    internal class VersionControlTransactionItem
    {
        private string _path;
        private IReplica _replica;

        internal VersionControlTransactionItem(string path, IReplica replica)
        {
            _path = path;
            _replica = replica;
        }

        public string Path
        {
            get { return _path; }
            // Only the setter lowers the path and converts it to Unix form; a path passed to the
            // constructor is kept as given.
            set { _path = FileSystemPath.ConvertToLowerUnixPath(value); }
        }

        public IReplica replica
        {
            get { return _replica; }
            set { _replica = value; }
        }
    }
}
