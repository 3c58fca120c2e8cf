/*
 * Deletes a directory on the controller after expanding its path and checking that it exists. The
 * recursive flag is passed through to the browser.
 */
using DRAVEVIO.Robotics.Controllers;
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using System.IO;

    internal class RemoveDirectoryCmd : FileSystemCmd
    {
        private string _path;
        private bool _recursive;

        public RemoveDirectoryCmd(string path, bool recursive)
        {
            this._path = path;
            this._recursive = recursive;
        }

        public override void Execute(FileSystem filesystem)
        {
            // _path keeps the expanded form after Execute.
            this._path = filesystem.ExpandPath(this._path);
            Adapters.FileBrowser browser = filesystem.Browser;
            if (!browser.DirectoryExists(this._path))
            {
                // Thrown without a message when the expanded path is not an existing directory.
                throw new DirectoryNotFoundException();
            }
            browser.RemoveDirectoryW(this._path, this._recursive);
        }
    }
}
