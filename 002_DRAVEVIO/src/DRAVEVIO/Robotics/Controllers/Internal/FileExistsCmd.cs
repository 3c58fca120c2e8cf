/*
 * Checks whether a file exists on the controller. The expanded path goes into a local variable, so
 * _path keeps the caller's value, and Exists stays false until Execute runs.
 */
using DRAVEVIO.Robotics.Controllers.Internal.Adapters;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    class FileExistsCmd : FileSystemCmd
    {
        private string _path;
        private bool _exists;

        public FileExistsCmd(string path)
        {
            _path = path;
        }

        public bool Exists
        {
            get
            {
                return _exists;
            }
        }


        public override void Execute(FileSystem filesystem)
        {
            string expandedPath = filesystem.ExpandPath(_path);
            _exists = filesystem.Browser.FileExists(expandedPath);
        }

    }
}
