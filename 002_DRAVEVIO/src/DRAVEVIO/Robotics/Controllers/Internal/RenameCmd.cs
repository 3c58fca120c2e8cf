/*
 * Renames a controller file or directory within its own directory and records the resulting full
 * path in NewPath.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
    using System;
    using System.Collections.Generic;

    internal class RenameCmd : FileSystemCmd
    {
        private string _path;
        private string _new;
        private string _newPath;

        public RenameCmd(string path, string name)
        {
            this._path = path;
            this._new = name;
        }

        public override void Execute(FileSystem filesystem)
        {
            string path = filesystem.ExpandPath(this._path);
            Adapters.FileBrowser browser = filesystem.Browser;
            // The listing serves as an existence check: an empty result throws ArgumentException
            // before anything is moved.
            List<DRAVEVIO.Robotics.Internal.ControllerFileEntry> list = browser.ListDirectory(path);
            if (list.Count == 0)
            {
                throw new ArgumentException();
            }
            string directoryPath = FileSystemPath.GetDirectoryPath(path);
            // NewPath joins the old entry's directory with the new name. It is set before Move
            // runs, and Move itself receives only the bare new name.
            this._newPath = DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemPath.Combine(directoryPath, this._new);
            browser.Move(path, this._new);
        }

        public string NewPath
        {
            get
            {
                return this._newPath;
            }
        }
    }
}
