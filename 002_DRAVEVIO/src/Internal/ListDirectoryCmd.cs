using System;
using System.Collections.Generic;

using Adapters;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;


namespace Internal
{
	internal class ListDirectoryCmd : FileSystemCmd
	{
		#region Private fields

		private string _filter;
		private List<ControllerFileEntry> _found;

		#endregion

		#region Constructors

		public ListDirectoryCmd(string filter)
		{
			_filter = filter;
		}

		#endregion

		#region ListDirectoryCmd implements

		public List<ControllerFileEntry> Found
		{
			get
			{
				return _found;
			}
		}

		public override void Execute(FileSystem filesystem)
		{
			string expandedFilter = filesystem.ExpandPath(_filter);

			FileBrowser browser = filesystem.Browser;
			_found = browser.ListDirectory(expandedFilter);

			string dirPath = string.Empty;
			// A filter ending in "*", or one that names the single entry it matched, is taken as a file
			// pattern or path, so its parent folder is used. Otherwise the filter itself is taken
			// as the folder.
			if(WildcardSearch())
				dirPath = FileSystemPath.GetDirectoryPath(_filter);
			else if(_found.Count == 1 && string.Equals(FileSystemPath.Combine(FileSystemPath.GetDirectoryPath(_filter), _found[0].Name), _filter, StringComparison.OrdinalIgnoreCase))
				dirPath = FileSystemPath.GetDirectoryPath(_filter);
			else
                dirPath = _filter;

		    for (int i = 0; i < _found.Count; i++)
		    {
		        ControllerFileEntry entry = _found[i];
                // ControllerFileEntry is a struct, so the changed copy must be written back into
                // the list.
                entry.Path = FileSystemPath.Combine(dirPath, entry.Name);
		        _found[i] = entry;
		    }
		}

		#endregion

		private bool WildcardSearch() 
		{
			return _filter.EndsWith(WildCard);
		}
	}
}
