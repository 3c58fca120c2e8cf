/*
 * Deletes a file on the controller, throwing FileNotFoundException when the expanded path is not
 * an existing file.
 */
using DRAVEVIO.Robotics.Controllers;
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using System.IO;

    internal class RemoveFileCmd : FileSystemCmd
    {
        private string _path;

        public RemoveFileCmd(string path)
        {
            this._path = path;
        }

        public override void Execute(FileSystem filesystem)
        {
            Adapters.FileBrowser browser = filesystem.Browser;
            // Overwrites the stored path with its expanded form.
            this._path = filesystem.ExpandPath(this._path);
            if (!browser.FileExists(this._path))
            {
                throw new FileNotFoundException();
            }
            browser.RemoveFile(this._path);
        }
    }
}
