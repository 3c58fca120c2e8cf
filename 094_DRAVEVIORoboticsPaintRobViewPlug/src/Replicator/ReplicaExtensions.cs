using System.Collections.Generic;
using System.IO;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator
{
    /// <summary>
    /// The GetFiles forms that plug-ins call with a trailing getCachedVersion flag. A replica lists
    /// its files from its own cache of the controller's file system, so the listing is the same
    /// either way and the flag is not passed on.
    /// </summary>
    public static class ReplicaExtensions
    {
        public static IList<IFileServiceInfo> Dir(this IReplica replica, string directory, bool getCachedVersion)
        {
            return replica.Dir(directory);
        }

        public static IList<IFile> GetFiles(this IReplica replica, string directory, bool getCachedVersion)
        {
            return replica.GetFiles(directory);
        }

        public static IList<IFile> GetFiles(this IReplica replica, string directory, string searchPattern, bool getCachedVersion)
        {
            return replica.GetFiles(directory, searchPattern);
        }

        public static IList<IFile> GetFiles(this IReplica replica, string directory, string searchPattern, SearchOption searchOption, bool getCachedVersion)
        {
            return replica.GetFiles(directory, searchPattern, searchOption);
        }
    }
}
