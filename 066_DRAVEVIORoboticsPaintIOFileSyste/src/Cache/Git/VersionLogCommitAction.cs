/*
 * Kind of change a commit made to one file; Unknown covers the rest.
 */
namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git
{
    public enum VersionLogCommitAction
    {
        Unknown,
        Add,
        Delete,
        Modified
    }
}
