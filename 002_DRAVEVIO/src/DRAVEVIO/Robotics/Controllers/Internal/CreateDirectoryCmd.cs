/*
 * Creates a directory on the controller after expanding its path, and keeps the browser's entry
 * for the new directory in Entry; an existing directory makes Execute throw with a resource
 * message instead.
 */
using System;
using Adapters = DRAVEVIO.Robotics.Controllers.Internal.Adapters;
using DRAVEVIO.Robotics.Internal;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    class CreateDirectoryCmd : FileSystemCmd
    {
        private ControllerFileEntry _directoryEntry;
        private string _path;

        public CreateDirectoryCmd(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Null until Execute has created the directory; it stays null when Execute throws.
        /// </summary>
        public ControllerFileEntry Entry
        {
            get
            {
                return _directoryEntry;
            }
        }

        public override void Execute(FileSystem filesystem)
        {
            _path = filesystem.ExpandPath(_path);
            Adapters.FileBrowser browser = filesystem.Browser;
            if (!browser.DirectoryExists(_path))
            {
                browser.CreateDirectory(_path);
                _directoryEntry = browser.GetDirectoryEntry(_path);
            }
            else
            {
                throw new System.InvalidOperationException(Properties.Resources.DirectoryAlreadExist);
            }
        }
    }
}
