/*
 * Lists controller directory entries for a filter and fills in each entry's Path. The browser
 * receives the expanded filter, but result paths are built from the filter as given, so Found
 * keeps the caller's unexpanded form.
 */
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using System;
    using System.Collections.Generic;

    internal class ListDirectoryCmd : FileSystemCmd
    {
        private string _filter;
        private List<DRAVEVIO.Robotics.Internal.ControllerFileEntry> _found;

        public ListDirectoryCmd(string filter)
        {
            this._filter = filter;
        }

        public override void Execute(FileSystem filesystem)
        {
            string localName = filesystem.ExpandPath(this._filter);
            this._found = filesystem.Browser.ListDirectory(localName);
            string path = string.Empty;
            // Chooses the base for entry paths. With a trailing '*', the filter's directory part
            // is used. It is also used when the filter names one file, and that file is the only
            // match, compared ignoring case. Otherwise the filter itself is treated as the
            // directory being listed.
            if (this.WildcardSearch())
            {
                path = FileSystemPath.GetDirectoryPath(this._filter);
            }
            else if (this._found.Count == 1 && string.Equals(FileSystemPath.Combine(FileSystemPath.GetDirectoryPath(this._filter), this._found[0].Name), this._filter, System.StringComparison.OrdinalIgnoreCase))
            {
                path = FileSystemPath.GetDirectoryPath(this._filter);
            }
            else
            {
                path = this._filter;
            }
            // Entries are written back by index, so the change holds even if ControllerFileEntry
            // is a value type copied out by the indexer.
            for (int index = 0; index < this._found.Count; index++)
            {
                DRAVEVIO.Robotics.Internal.ControllerFileEntry local2 = this._found[index];
                local2.Path = FileSystemPath.Combine(path, local2.Name);
                this._found[index] = local2;
            }
        }

        /// <summary>
        /// Only a trailing '*' counts; a filter with '*' elsewhere goes through the other branches.
        /// </summary>
        private bool WildcardSearch()
        {
            return this._filter.EndsWith("*");
        }

        /// <summary>
        /// Null until Execute has run.
        /// </summary>
        public List<DRAVEVIO.Robotics.Internal.ControllerFileEntry> Found
        {
            get
            {
                return this._found;
            }
        }
    }
}
