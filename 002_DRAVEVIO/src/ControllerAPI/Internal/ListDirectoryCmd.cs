/*
 * Lists controller directory entries matching a filter through the file system's browser and gives
 * each entry a full path, built from a base directory chosen by the shape of the filter. Found
 * stays null until Execute has run.
 */
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    internal class ListDirectoryCmd : FileSystemCmd
    {
        private string _filter;
        private List<ControllerFileEntry> _found;

        public ListDirectoryCmd(string filter) => _filter = filter;

        public List<ControllerFileEntry> Found => _found;

        public override void Execute(FileSystemInternal filesystem)
        {
            string path = filesystem.ExpandPath(_filter);
            _found = filesystem.Browser.ListDirectory(path);
            string directory = "";
            // If the filter ends in *, the base is the filter's directory part. If there is a
            // single entry that combines back to the filter, ignoring case (filter HOME/a.txt with
            // entry a.txt), the filter named that entry, so its directory part is used. Otherwise
            // the filter itself is taken as the directory being listed.
            if (WildcardSearch())
                directory = FileSystemPath.GetDirectoryPath(_filter);
            else if (_found.Count == 1 && string.Equals(FileSystemPath.Combine(FileSystemPath.GetDirectoryPath(_filter), _found[0].Name), _filter, System.StringComparison.OrdinalIgnoreCase))
            {
                directory = FileSystemPath.GetDirectoryPath(_filter);
            }
            else
                directory = _filter;
            for (int index = 0; index < _found.Count; ++index)
            {
                ControllerFileEntry controllerFileEntry = _found[index];
                controllerFileEntry.Path = FileSystemPath.Combine(directory, controllerFileEntry.Name);
                // The entry is written back into the list, so the changed Path is kept even when
                // ControllerFileEntry is a value type and the local is a copy.
                _found[index] = controllerFileEntry;
            }
        }

        private bool WildcardSearch() => _filter.EndsWith("*");
    }
}
