/*
 * Exposes commit history as per-file change lists.
 */
namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git
{
    using System.Collections.Generic;

    public interface IVersionLogHistory
    {
        List<VersionLogCommit> GetCommitChanges();
    }
}
