/*
 * Expands a path and records whether that directory exists on the controller; Exists stays false
 * until Execute runs.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    class DirectoryExistsCmd : FileSystemCmd
    {
        bool _exists;
        string _path;

        public DirectoryExistsCmd(string path)
        {
            _path = path;
        }

        public bool Exists
        {
            get { return _exists; }
        }

        public override void Execute(FileSystemInternal filesystem)
        {
            _path = filesystem.ExpandPath(_path);
            _exists = filesystem.Browser.DirectoryExists(_path);
        }
    }
}
