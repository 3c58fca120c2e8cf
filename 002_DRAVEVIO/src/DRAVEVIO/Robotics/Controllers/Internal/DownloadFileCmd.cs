/*
 * Downloads one controller file to a local path. The source is expanded and must exist on the
 * controller, and this is checked before the local file is touched. An existing local destination
 * is deleted only when overwrite is set; otherwise Execute throws InvalidOperationException.
 */
using System;
using System.IO;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    class DownloadFileCmd : FileSystemCmd
    {
        private string _destination;
        private bool _overwrite;
        private string _source;

        public DownloadFileCmd(string source, string destination, bool overwrite)
        {
            _source = source;
            _destination = destination;
            _overwrite = overwrite;
        }

        public string Destination
        {
            get
            {
                return _destination;
            }
        }


        public override void Execute(FileSystem filesystem)
        {
            _source = filesystem.ExpandPath(_source);
            Adapters.FileBrowser browser = filesystem.Browser;
            if (!browser.FileExists(_source))
            {
                // Throwing here leaves any local destination untouched.
                throw new FileNotFoundException();
            }
            if (File.Exists(_destination))
            {
                if (!_overwrite)
                {
                    throw new InvalidOperationException();
                }
                File.Delete(_destination);
            }
            browser.Download(_source, _destination);
        }
    }
}
