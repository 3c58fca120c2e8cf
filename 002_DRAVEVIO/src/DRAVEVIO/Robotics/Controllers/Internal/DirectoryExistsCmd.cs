/*
 * Checks whether a directory exists on the controller: Execute expands the path and stores the
 * browser's answer, so Exists stays false until Execute has run.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    class DirectoryExistsCmd : FileSystemCmd
    {
        private bool _exists;
        private string _path;

        public DirectoryExistsCmd(string path)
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
            _path = filesystem.ExpandPath(_path);
            _exists = filesystem.Browser.DirectoryExists(_path);
        }
    }
}
