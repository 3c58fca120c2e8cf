/*
 * Uploads a local directory to the controller file system. It checks the local source before
 * touching the remote side, and replaces an existing remote directory only when overwrite is set.
 */
using System;
using System.IO;
using Adapters;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    internal class UploadDirectoryCmd : FileSystemCmd
    {
        string _destination;
        bool _overwrite;
        string _source;

        public UploadDirectoryCmd(string source, string destination, bool overwrite)
        {
            _destination = destination;
            _source = source;
            _overwrite = overwrite;
        }

        public string Destination => _destination;

        public override void Execute(FileSystemInternal filesystem)
        {
            // The expanded path is stored back, so Destination reports the expanded path after
            // Execute.
            _destination = filesystem.ExpandPath(_destination);
            DemandValidSource();
            FileBrowser browser = filesystem.Browser;
            DemandValidDestination(browser);
            browser.UploadDirectory(_source, _destination);
        }

        private void DemandValidDestination(FileBrowser browser)
        {
            // An existing directory is removed recursively when overwrite is set, and otherwise
            // causes InvalidOperationException; a missing directory passes straight through.
            if (browser.DirectoryExists(_destination))
            {
                if (_overwrite)
                {
                    browser.RemoveDirectoryW(_destination, true);
                    return;
                }

                throw new InvalidOperationException();
            }
        }

        private void DemandValidSource()
        {
            if (!Directory.Exists(_source))
            {
                throw new DirectoryNotFoundException(_source);
            }
        }
    }
}
