/*
 * Internal class holding a private path field and a parameterless constructor.
 */
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    class GitTransactionItem
    {
        private string _path;
        public GitTransactionItem()
        {
        }
    }
}
