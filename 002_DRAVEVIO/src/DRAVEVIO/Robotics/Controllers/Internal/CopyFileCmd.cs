/*
 * Copies one file to another path inside the controller file system. Execute first expands both
 * stored paths through the FileSystem and requires the source to exist. It then removes an
 * existing destination when overwrite is set, or fails if one exists when it is not. Only after
 * that does it ask the file browser to copy.
 */
using System;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    class CopyFileCmd : FileSystemCmd
    {
        private string _source;
        private string _destination;
        private bool _overwrite;


        public CopyFileCmd(string source, string destination, bool overwrite)
        {
            _source = source;
            _destination = destination;
            _overwrite = overwrite;
        }

        public override void Execute(FileSystem filesystem)
        {
            // The expanded paths replace the constructor values in the fields, so both checks and
            // the copy use the same expanded strings.
            ExpandPaths(filesystem);
            DemandSourceExist(filesystem);
            if (_overwrite)
            {
                if (DestinationExists(filesystem))
                {
                    // The old destination is removed before the copy starts, so a copy that then
                    // fails leaves no file at the destination.
                    RemoveDestination(filesystem);
                }
            }
            else
            {
                DemandDestMissing(filesystem);
            }
            CopyFile(filesystem);
        }


        private void CopyFile(FileSystem filesytem)
        {
            filesytem.Browser.CopyLocalFile(_source, _destination);
        }

        private void DemandSourceExist(FileSystem filesystem)
        {
            if (!filesystem.Browser.FileExists(_source))
            {
                throw new InvalidOperationException();
            }
        }


        private void DemandDestMissing(FileSystem filesystem)
        {
            if (filesystem.Browser.FileExists(_destination))
            {
                throw new InvalidOperationException();
            }
        }


        private bool DestinationExists(FileSystem filesystem)
        {
            return filesystem.Browser.FileExists(_destination);
        }

        private void ExpandPaths(FileSystem filesystem)
        {
            _source = filesystem.ExpandPath(_source);
            _destination = filesystem.ExpandPath(_destination);
        }


        private void RemoveDestination(FileSystem filesystem)
        {
            filesystem.Browser.RemoveFile(_destination);
        }
    }
}
