/*
 * Uploads a local file to a controller path, deleting an existing remote file first only when
 * overwrite is allowed.
 */
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using System;
    using System.IO;

    internal class UploadFileCmd : FileSystemCmd
    {
        private string _localPath;
        private bool _overwrite;
        private string _remotePath;

        public UploadFileCmd(string local, string remote, bool overwrite)
        {
            this._localPath = local;
            this._remotePath = remote;
            this._overwrite = overwrite;
        }

        public override void Execute(FileSystem filesystem)
        {
            Adapters.FileBrowser browser = filesystem.Browser;
            // Local existence is checked before anything on the controller changes, so a missing
            // local file leaves the remote side untouched.
            if (!File.Exists(this._localPath))
            {
                throw new FileNotFoundException();
            }
            this._remotePath = filesystem.ExpandPath(this._remotePath);
            // An existing remote file with overwrite false throws InvalidOperationException; with
            // overwrite true it is removed before the upload.
            if (browser.FileExists(this._remotePath))
            {
                if (!this._overwrite)
                {
                    throw new InvalidOperationException();
                }
                browser.RemoveFile(this._remotePath);
            }
            browser.Upload(this._localPath, this._remotePath);
        }

        public string Destination
        {
            get
            {
                return this._remotePath;
            }
        }
    }
}
