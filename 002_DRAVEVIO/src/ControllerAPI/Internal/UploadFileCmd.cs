/*
 * Uploads one local file to the controller. It fails with FileNotFoundException when the local
 * file is missing, and with InvalidOperationException when the remote file exists and overwrite is
 * not set.
 */
using System;
using System.IO;
using Adapters;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    internal class UploadFileCmd : FileSystemCmd
    {
        string _localPath;
        bool _overwrite;
        string _remotePath;

        public UploadFileCmd(string local, string remote, bool overwrite)
        {
            _localPath = local;
            _remotePath = remote;
            _overwrite = overwrite;
        }

        public string Destination => _remotePath;

        public override void Execute(FileSystemInternal filesystem)
        {
            FileBrowser browser = filesystem.Browser;
            if (!File.Exists(_localPath))
            {
                throw new FileNotFoundException(_localPath);
            }

            // Expanded after the local check and stored back, so Destination gives the expanded
            // path once Execute has run.
            _remotePath = filesystem.ExpandPath(_remotePath);
            if (browser.FileExists(_remotePath))
            {
                if (!_overwrite)
                {
                    throw new InvalidOperationException("The file " + _remotePath + " already exists.");
                }

                // An existing remote file is deleted before the upload when overwriting.
                browser.RemoveFile(_remotePath);
            }
            browser.Upload(_localPath, _remotePath);
        }
    }
}
