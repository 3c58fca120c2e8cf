/*
 * Fetches the controller file system entry for one path. Execute expands and stores the path, then
 * asks the browser for a directory entry when the directory flag is true and for a file entry
 * otherwise. Entry is null until Execute has run.
 */
using DRAVEVIO.Robotics.Controllers.Internal.Adapters;
using DRAVEVIO.Robotics.Internal;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    class GetEntryCmd : FileSystemCmd
    {
        private string _path;
        private bool _directory;
        private ControllerFileEntry _entry;
        

        public GetEntryCmd(string path, bool directory)
        {
            _path = path;
            _directory = directory;
        }

        public ControllerFileEntry Entry
        {
            get
            {
                return _entry;
            }
        }


        public override void Execute(FileSystem filesystem)
        {
            _path = filesystem.ExpandPath(_path);
            FileBrowser browser = filesystem.Browser;
            _entry = _directory ? browser.GetDirectoryEntry(_path)
                                : browser.GetFileEntry(_path);
        }
    }
}
