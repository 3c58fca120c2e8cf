/*
 * Pairs a path with a flag telling whether it names a directory. Instances can only be created
 * inside this assembly, and both values are read-only.
 */
namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git
{
    public class GitFileInfoGetDir
    {
        private string _path;
        private bool _isDirectory;

        internal GitFileInfoGetDir(string Path, bool IsDir)
        {
            _path = Path;
            _isDirectory = IsDir;
        }

        public string Path
        {
            get { return _path; }
        }

        public bool IsDirecoty
        {
            get { return _isDirectory; }
        }
    }
}
